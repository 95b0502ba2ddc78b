namespace Intel.Healthcare
{
  ///<summary>Representation of RFID protocols that may be supported depending on the device,
  ///         used in the RFID.SetProtocol method</summary>
  public enum RfidProtocol
  {
    /// <summary>
    /// None is 0 and later members count up from it, so their order fixes the values the device
    /// sees.
    /// </summary>
    UnknownProtocol = -1,   ///< The unknown RFID protocol
    None,                   ///< None - no idle command, used to power off the RFID subsystem
    ISO15693,               ///< Standard ISO-15693 RFID
    ISO14443A,              ///< Standard ISO-14443A RFID
    ISO14443B,              ///< Standard ISO-14443B RFID
    Tagit                   ///< TI's TagIt and StrandIT RFID - this support IS NOT ENABLED
  };
}
