/*
 * Stand-in for the native device library IntelHealthcareSDK.dll, which cannot be had here.
 * It is built as libIntelHealthcareSDK.so beside the assemblies (stubs/IntelHealthcareSDK.targets),
 * where Mono loads it for DllImport("IntelHealthcareSDK.dll"). It has no hardware: it acts as the
 * devices would on a plain text "scene" file, what lies in front of the readers and the camera.
 * The file's path is read from the environment variable HCSTUB_SCENE once, at first use.
 * One item a line; '#' starts a comment:
 *   barcode <BarcodeType number> <AIM symbology identifier, or - for none> <data>
 *     (- may be followed by the modifier the reader reports without an identifier, as in -1)
 *   tag <RfidProtocol number> <id> <data as hex>   (the data's length is the tag's memory size)
 *   image <path of a .bmp file>   (a relative path is taken from the scene file's folder)
 * No scene, or no such lines: nothing is in front of the device.
 * STUB_PressButton is the stand-in's own, not the device library's: it presses a button where a
 * person would.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

/* The numbers of the C# enum HCStatus as it compiles. */
enum {
    HC_Success = 0, HC_Error = -20, HC_OperationTimedOut = -130, HC_InvalidDeviceState = -140,
    HC_TargetTooSmall = -150, HC_NoMoreItems = -160, HC_InvalidHandle = -170,
    HC_OperationUnsupported = -210, HC_InvalidParameter = -220, HC_DeviceNotFound = -230,
    HC_InvalidOperation = -250, HC_ReservationTimedOut = -260
};

enum { BARCODE, RFID, CAMERA, KINDS };
static const char *device_names[KINDS] = { "Stub Barcode Reader", "Stub RFID Reader", "Stub Camera" };
static char last_error[KINDS][256];

#define MAX_ITEMS 32
#define MAX_SESSIONS 16

struct barcode { int type; char si[16]; char data[256]; };
static struct barcode scene_barcodes[MAX_ITEMS];
static int barcode_count;

/* Tag memory is written for the rest of the process. */
struct tag { int protocol; char id[64]; unsigned char memory[256]; int size; };
static struct tag scene_tags[MAX_ITEMS];
static int tag_count;

static char scene_images[MAX_ITEMS][1024];
static int image_count;

static const int supported_types[] = { 100, 300, 500, 1200, 1700, 3000 };
#define TYPE_COUNT (sizeof supported_types / sizeof supported_types[0])
/* ISO15693, ISO14443A and ISO14443B; TagIt is not enabled. */
static const int supported_protocols[] = { 1, 2, 3 };
#define PROTOCOL_COUNT (sizeof supported_protocols / sizeof supported_protocols[0])
/* Camera options (CameraOptionEnum numbers) and their ranges. */
static const struct option_range { int option, min, max, default_value, step; } options[] = {
    { 1, 0, 255, 128, 1 },    /* Brightness */
    { 2, 0, 100, 50, 5 },     /* Contrast */
    { 13, 100, 400, 100, 10 } /* Zoom */
};
#define OPTION_COUNT (sizeof options / sizeof options[0])

struct frame { unsigned char *bytes; uint32_t size; };

struct session {
    int handle; /* 0: a free slot */
    int kind;
    int scanning;
    int found[MAX_ITEMS]; /* what the last scan read: indices into the scene's lists */
    int found_count;
    int types[MAX_ITEMS];
    int type_count;
    int min_length, max_length;
    int protocols_set; /* before any set, every supported protocol is read */
    int protocols[MAX_ITEMS];
    int protocol_count;
    unsigned char marker[64];
    uint32_t marker_size;
    int range_first, range_length;
    int previewing;
    int next_image;
    struct frame frames[MAX_ITEMS];
    int frame_count;
    unsigned token; /* given by a button press, redeemed once */
};
static struct session sessions[MAX_SESSIONS];
static int last_handle;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static int fail(int kind, int status, const char *text)
{
    snprintf(last_error[kind], sizeof last_error[kind], "%s", text);
    return status;
}

/* UTF-8 to UTF-16; out has room for the whole text. Gives the count of UTF-16 units. */
static uint32_t to_utf16(const char *text, uint16_t *out)
{
    const unsigned char *p = (const unsigned char *)text;
    uint32_t n = 0;
    while (*p) {
        uint32_t c = *p++;
        if (c >= 0xC0) {
            int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : 1;
            c &= 0x3F >> more;
            while (more-- && (*p & 0xC0) == 0x80)
                c = c << 6 | (*p++ & 0x3F);
        }
        if (c > 0xFFFF) {
            c -= 0x10000;
            out[n++] = 0xD800 | c >> 10;
            c = 0xDC00 | (c & 0x3FF);
        }
        out[n++] = (uint16_t)c;
    }
    return n;
}

/* Size queries: a NULL or short buffer gives HC_TargetTooSmall and the size needed. */
static int put(const void *data, uint32_t count, size_t unit, void *buffer, uint32_t *size)
{
    if (buffer == NULL || *size < count) {
        *size = count;
        return HC_TargetTooSmall;
    }
    memcpy(buffer, data, count * unit);
    *size = count;
    return HC_Success;
}

/* Text: the size is in characters without the terminator; the caller's buffer holds one more. */
static int put_text(const char *text, uint16_t *buffer, uint32_t *size)
{
    uint16_t wide[1024];
    uint32_t n = to_utf16(text, wide);
    int status = put(wide, n, 2, buffer, size);
    if (status == HC_Success)
        buffer[n] = 0;
    return status;
}

static void load_scene(void)
{
    static int loaded;
    char line[1024];
    const char *path = getenv("HCSTUB_SCENE");
    FILE *file;
    if (loaded)
        return;
    loaded = 1;
    file = path ? fopen(path, "r") : NULL;
    if (file == NULL)
        return;
    const char *slash = strrchr(path, '/');
    int folder = slash ? (int)(slash - path + 1) : 0;
    while (fgets(line, sizeof line, file)) {
        char word[16];
        int rest = 0;
        char *comment = strchr(line, '#');
        if (comment)
            *comment = 0;
        line[strcspn(line, "\r\n")] = 0;
        if (sscanf(line, " %15s", word) != 1)
            continue;
        if (strcmp(word, "barcode") == 0 && barcode_count < MAX_ITEMS) {
            struct barcode *b = &scene_barcodes[barcode_count];
            if (sscanf(line, " %*s %d %15s %n", &b->type, b->si, &rest) == 2 && rest > 0) {
                snprintf(b->data, sizeof b->data, "%s", line + rest);
                barcode_count++;
            }
        } else if (strcmp(word, "tag") == 0 && tag_count < MAX_ITEMS) {
            struct tag *t = &scene_tags[tag_count];
            char hex[2 * sizeof t->memory + 1];
            if (sscanf(line, " %*s %d %63s %512s", &t->protocol, t->id, hex) == 3) {
                while (t->size < (int)strlen(hex) / 2 && sscanf(hex + 2 * t->size, "%2hhx", &t->memory[t->size]) == 1)
                    t->size++;
                tag_count++;
            }
        } else if (strcmp(word, "image") == 0 && image_count < MAX_ITEMS) {
            if (sscanf(line, " %*s %n", &rest) == 0 && rest > 0 && line[rest]) {
                if (line[rest] == '/')
                    snprintf(scene_images[image_count++], sizeof scene_images[0], "%s", line + rest);
                else
                    snprintf(scene_images[image_count++], sizeof scene_images[0], "%.*s%s", folder, path, line + rest);
            }
        }
    }
    fclose(file);
}

static int held(int kind)
{
    for (int i = 0; i < MAX_SESSIONS; i++)
        if (sessions[i].handle && sessions[i].kind == kind)
            return 1;
    return 0;
}

/* Called with the lock held. */
static struct session *open_session(int kind)
{
    for (int i = 0; i < MAX_SESSIONS; i++) {
        if (sessions[i].handle == 0) {
            memset(&sessions[i], 0, sizeof sessions[i]);
            sessions[i].handle = ++last_handle;
            sessions[i].kind = kind;
            return &sessions[i];
        }
    }
    return NULL;
}

static struct session *find(int kind, void *handle)
{
    struct session *found = NULL;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_SESSIONS; i++)
        if (handle && sessions[i].handle == (intptr_t)handle && sessions[i].kind == kind)
            found = &sessions[i];
    pthread_mutex_unlock(&lock);
    if (found == NULL)
        fail(kind, 0, "The handle is not a live session of this device.");
    return found;
}

#define SESSION(kind, h) struct session *s = find(kind, h); if (s == NULL) return HC_InvalidHandle

static int listed(const int *list, int count, int value)
{
    for (int i = 0; i < count; i++)
        if (list[i] == value)
            return 1;
    return 0;
}

static int reserve(int kind, const uint16_t *name, void **handle, int timeout_ms)
{
    uint16_t own[64];
    uint32_t n = to_utf16(device_names[kind], own);
    load_scene();
    if (name && name[0] && (memcmp(name, own, n * 2) != 0 || name[n] != 0))
        return fail(kind, HC_DeviceNotFound, "No device has that friendly name.");
    for (int waited = 0;; waited += 10) {
        struct session *s;
        pthread_mutex_lock(&lock);
        s = held(kind) ? NULL : open_session(kind);
        pthread_mutex_unlock(&lock);
        if (s) {
            *handle = (void *)(intptr_t)s->handle;
            return HC_Success;
        }
        if (waited >= timeout_ms)
            return fail(kind, HC_ReservationTimedOut, "Another session holds the device.");
        usleep(10000);
    }
}

static int release(int kind, void *handle)
{
    struct session *s = find(kind, handle);
    if (s == NULL)
        return HC_InvalidHandle;
    for (int i = 0; i < s->frame_count; i++)
        free(s->frames[i].bytes);
    pthread_mutex_lock(&lock);
    memset(s, 0, sizeof *s);
    pthread_mutex_unlock(&lock);
    return HC_Success;
}

static int wait_for_scan(struct session *s, int timeout_ms)
{
    int scanned = s->scanning;
    s->scanning = 0;
    if (!scanned)
        return fail(s->kind, HC_InvalidDeviceState, "No scan was started.");
    if (s->found_count > 0)
        return HC_Success;
    usleep(timeout_ms * 1000);
    return fail(s->kind, HC_OperationTimedOut, "Nothing was read before the timeout.");
}

/* Item handles are 1 to count; the caller hands in the current one to get the next. */
static int first_item(int count, void **item)
{
    if (count == 0)
        return HC_NoMoreItems;
    *item = (void *)1;
    return HC_Success;
}

static int next_item(int count, void **item)
{
    intptr_t next = (intptr_t)*item + 1;
    if (next < 2 || next > count)
        return HC_NoMoreItems;
    *item = (void *)next;
    return HC_Success;
}

static int item_index(struct session *s, int count, void *item)
{
    intptr_t i = (intptr_t)item;
    if (i < 1 || i > count) {
        fail(s->kind, 0, "The item handle is not from the last read.");
        return -1;
    }
    return (int)i - 1;
}

/* ---- Barcode reader ---- */

static void decode_barcodes(struct session *s)
{
    s->found_count = 0;
    for (int i = 0; i < barcode_count; i++) {
        struct barcode *b = &scene_barcodes[i];
        uint16_t wide[256];
        int length = (int)to_utf16(b->data, wide);
        if (listed(s->types, s->type_count, b->type) && length >= s->min_length && (s->max_length == 0 || length <= s->max_length))
            s->found[s->found_count++] = i;
    }
}

static struct barcode *barcode_item(struct session *s, void *item)
{
    int i = item_index(s, s->found_count, item);
    return i < 0 ? NULL : &scene_barcodes[s->found[i]];
}

int BC_Reserve(const uint16_t *name, void **handle, int timeout_ms)
{
    return reserve(BARCODE, name, handle, timeout_ms);
}

int BC_Release(void *handle)
{
    return release(BARCODE, handle);
}

int BC_GetLastError(void *handle, uint16_t *buffer, uint32_t *size)
{
    return put_text(last_error[BARCODE], buffer, size);
}

int BC_GetSupportedTypes(void *handle, int *types, uint32_t *count)
{
    SESSION(BARCODE, handle);
    return put(supported_types, TYPE_COUNT, sizeof(int), types, count);
}

int BC_SetScanTypes(void *handle, const int *types, uint32_t count)
{
    SESSION(BARCODE, handle);
    if (count > MAX_ITEMS)
        return fail(BARCODE, HC_InvalidParameter, "Too many scan types.");
    for (uint32_t i = 0; i < count; i++)
        if (!listed(supported_types, TYPE_COUNT, types[i]))
            return fail(BARCODE, HC_InvalidParameter, "The reader does not decode that barcode type.");
    memcpy(s->types, types, count * sizeof(int));
    s->type_count = (int)count;
    return HC_Success;
}

int BC_SetMinimumLen(void *handle, int length)
{
    SESSION(BARCODE, handle);
    s->min_length = length;
    return HC_Success;
}

int BC_SetMaximumLen(void *handle, int length)
{
    SESSION(BARCODE, handle);
    s->max_length = length;
    return HC_Success;
}

int BC_StartScan(void *handle)
{
    SESSION(BARCODE, handle);
    decode_barcodes(s);
    s->scanning = 1;
    return HC_Success;
}

int BC_WaitForBarcode(void *handle, int timeout_ms)
{
    SESSION(BARCODE, handle);
    return wait_for_scan(s, timeout_ms);
}

int BC_StopScan(void *handle)
{
    SESSION(BARCODE, handle);
    s->scanning = 0;
    return HC_Success;
}

int BC_FirstBarcode(void *handle, void **barcode)
{
    SESSION(BARCODE, handle);
    return first_item(s->found_count, barcode);
}

int BC_NextBarcode(void *handle, void **barcode)
{
    SESSION(BARCODE, handle);
    return next_item(s->found_count, barcode);
}

int BC_GetBarcode(void *handle, void *barcode, uint16_t *buffer, uint32_t *size)
{
    SESSION(BARCODE, handle);
    struct barcode *b = barcode_item(s, barcode);
    return b ? put_text(b->data, buffer, size) : HC_InvalidHandle;
}

int BC_GetBarcodeWithSI(void *handle, void *barcode, uint16_t *buffer, uint32_t *size)
{
    char text[272];
    SESSION(BARCODE, handle);
    struct barcode *b = barcode_item(s, barcode);
    if (b == NULL)
        return HC_InvalidHandle;
    if (b->si[0] == '-')
        return fail(BARCODE, HC_OperationUnsupported, "The barcode has no symbology identifier.");
    snprintf(text, sizeof text, "%s%s", b->si, b->data);
    return put_text(text, buffer, size);
}

/* The modifier, the identifier's text after "]c" or after "-", goes into the caller's buffer. */
int BC_GetBarcodeType(void *handle, void *barcode, int *type, uint16_t *modifier)
{
    SESSION(BARCODE, handle);
    struct barcode *b = barcode_item(s, barcode);
    if (b == NULL)
        return HC_InvalidHandle;
    *type = b->type;
    modifier[to_utf16(b->si[0] == '-' ? b->si + 1 : strlen(b->si) > 2 ? b->si + 2 : "", modifier)] = 0;
    return HC_Success;
}

/* ---- RFID reader ---- */

static void read_tags(struct session *s)
{
    s->found_count = 0;
    for (int i = 0; i < tag_count; i++) {
        int protocol = scene_tags[i].protocol;
        if ((!s->protocols_set || listed(s->protocols, s->protocol_count, protocol))
            && listed(supported_protocols, PROTOCOL_COUNT, protocol))
            s->found[s->found_count++] = i;
    }
}

static struct tag *tag_item(struct session *s, void *item)
{
    int i = item_index(s, s->found_count, item);
    return i < 0 ? NULL : &scene_tags[s->found[i]];
}

int RF_Reserve(const uint16_t *name, void **handle, int timeout_ms)
{
    return reserve(RFID, name, handle, timeout_ms);
}

int RF_Release(void *handle)
{
    return release(RFID, handle);
}

int RF_GetLastError(void *handle, uint16_t *buffer, uint32_t *size)
{
    return put_text(last_error[RFID], buffer, size);
}

int RF_GetSupportedProtocols(void *handle, int *protocols, uint32_t *count)
{
    SESSION(RFID, handle);
    return put(supported_protocols, PROTOCOL_COUNT, sizeof(int), protocols, count);
}

/* None (0) may be set too: it matches no tag. */
int RF_SetScanProtocols(void *handle, const int *protocols, uint32_t count)
{
    SESSION(RFID, handle);
    if (count > MAX_ITEMS)
        return fail(RFID, HC_InvalidParameter, "Too many protocols.");
    for (uint32_t i = 0; i < count; i++)
        if (protocols[i] != 0 && !listed(supported_protocols, PROTOCOL_COUNT, protocols[i]))
            return fail(RFID, HC_InvalidParameter, "The reader does not read that protocol.");
    memcpy(s->protocols, protocols, count * sizeof(int));
    s->protocol_count = (int)count;
    s->protocols_set = 1;
    return HC_Success;
}

/* Tag data is read on RF_GetTagData either way, so the mode changes nothing here. */
int RF_SetPreReadMode(void *handle, uint8_t pre_read)
{
    SESSION(RFID, handle);
    return HC_Success;
}

int RF_SetEndOfDataMarker(void *handle, const unsigned char *pattern, uint32_t size)
{
    SESSION(RFID, handle);
    if (size > sizeof s->marker)
        return fail(RFID, HC_InvalidParameter, "The end-of-data marker is too long.");
    memcpy(s->marker, pattern, size);
    s->marker_size = size;
    return HC_Success;
}

int RF_SetDataReadRange(void *handle, int first, int length)
{
    SESSION(RFID, handle);
    if (first < 0 || length < 0)
        return fail(RFID, HC_InvalidParameter, "The read range is negative.");
    s->range_first = first;
    s->range_length = length;
    return HC_Success;
}

int RF_StartScan(void *handle)
{
    SESSION(RFID, handle);
    read_tags(s);
    s->scanning = 1;
    return HC_Success;
}

int RF_WaitForTag(void *handle, int timeout_ms)
{
    SESSION(RFID, handle);
    return wait_for_scan(s, timeout_ms);
}

int RF_StopScan(void *handle)
{
    SESSION(RFID, handle);
    s->scanning = 0;
    return HC_Success;
}

int RF_FirstTag(void *handle, void **tag)
{
    SESSION(RFID, handle);
    return first_item(s->found_count, tag);
}

int RF_NextTag(void *handle, void **tag)
{
    SESSION(RFID, handle);
    return next_item(s->found_count, tag);
}

int RF_GetTagId(void *handle, void *tag, uint16_t *buffer, uint32_t *size)
{
    SESSION(RFID, handle);
    struct tag *t = tag_item(s, tag);
    return t ? put_text(t->id, buffer, size) : HC_InvalidHandle;
}

int RF_GetTagProtocol(void *handle, void *tag, int *protocol)
{
    SESSION(RFID, handle);
    struct tag *t = tag_item(s, tag);
    if (t == NULL)
        return HC_InvalidHandle;
    *protocol = t->protocol;
    return HC_Success;
}

/* The tag's data cut to the read range (length 0: to the end), then before the marker. */
int RF_GetTagData(void *handle, void *tag, unsigned char *buffer, uint32_t *size)
{
    SESSION(RFID, handle);
    struct tag *t = tag_item(s, tag);
    if (t == NULL)
        return HC_InvalidHandle;
    int first = s->range_first < t->size ? s->range_first : t->size;
    int length = t->size - first;
    if (s->range_length > 0 && s->range_length < length)
        length = s->range_length;
    for (int i = 0; s->marker_size > 0 && i + (int)s->marker_size <= length; i++) {
        if (memcmp(t->memory + first + i, s->marker, s->marker_size) == 0) {
            length = i;
            break;
        }
    }
    return put(t->memory + first, (uint32_t)length, 1, buffer, size);
}

int RF_WriteTagData(void *handle, void *tag, const unsigned char *data, int size, int first)
{
    SESSION(RFID, handle);
    struct tag *t = tag_item(s, tag);
    if (t == NULL)
        return HC_InvalidHandle;
    if (first < 0 || size < 0 || first + size > t->size)
        return fail(RFID, HC_NoMoreItems, "The write runs past the tag's memory.");
    memcpy(t->memory + first, data, size);
    return HC_Success;
}

/* ---- Camera ---- */

struct image_properties { int width, height, bit_depth, type; };

static const struct option_range *find_option(int option)
{
    for (size_t i = 0; i < OPTION_COUNT; i++)
        if (options[i].option == option)
            return &options[i];
    return NULL;
}

/* Takes the scene's next image, from the first again after the last. */
static int capture_frame(struct session *s)
{
    if (image_count == 0)
        return fail(CAMERA, HC_Error, "No image lies in front of the camera.");
    if (s->frame_count == MAX_ITEMS)
        return fail(CAMERA, HC_Error, "No room for more frames.");
    const char *path = scene_images[s->next_image++ % image_count];
    FILE *file = fopen(path, "rb");
    struct frame frame = { NULL, 0 };
    if (file && fseek(file, 0, SEEK_END) == 0 && (frame.size = (uint32_t)ftell(file)) > 0) {
        rewind(file);
        frame.bytes = malloc(frame.size);
        if (fread(frame.bytes, 1, frame.size, file) != frame.size) {
            free(frame.bytes);
            frame.bytes = NULL;
        }
    }
    if (file)
        fclose(file);
    if (frame.bytes == NULL)
        return fail(CAMERA, HC_Error, "The camera could not read its image.");
    s->frames[s->frame_count++] = frame;
    return HC_Success;
}

static struct frame *frame_item(struct session *s, void *item)
{
    int i = item_index(s, s->frame_count, item);
    return i < 0 ? NULL : &s->frames[i];
}

int CA_Reserve(const uint16_t *name, void **handle, int timeout_ms)
{
    return reserve(CAMERA, name, handle, timeout_ms);
}

int CA_Release(void *handle)
{
    return release(CAMERA, handle);
}

int CA_GetLastError(void *handle, uint16_t *buffer, uint32_t *size)
{
    return put_text(last_error[CAMERA], buffer, size);
}

/* The stand-in has no video: the values are accepted as given. */
int CA_SetIlluminationLevel(void *handle, int level)
{
    SESSION(CAMERA, handle);
    return HC_Success;
}

int CA_SetVideoParameters(void *handle, int *width, int *height, float *frames_per_second)
{
    SESSION(CAMERA, handle);
    return HC_Success;
}

int CA_SetImageParameters(void *handle, int *width, int *height)
{
    SESSION(CAMERA, handle);
    return HC_Success;
}

/* A preview is a renderer's work: only whether one runs is kept. */
int CA_StartPreview(void *handle, void *panel)
{
    SESSION(CAMERA, handle);
    if (s->previewing)
        return fail(CAMERA, HC_InvalidDeviceState, "A preview is already running.");
    s->previewing = 1;
    return HC_Success;
}

int CA_StopPreview(void *handle)
{
    SESSION(CAMERA, handle);
    if (!s->previewing)
        return fail(CAMERA, HC_InvalidDeviceState, "No preview is running.");
    s->previewing = 0;
    return HC_Success;
}

int CA_CaptureFrame(void *handle)
{
    SESSION(CAMERA, handle);
    return capture_frame(s);
}

int CA_FirstImage(void *handle, void **image)
{
    SESSION(CAMERA, handle);
    return first_item(s->frame_count, image);
}

int CA_NextImage(void *handle, void **image)
{
    SESSION(CAMERA, handle);
    return next_item(s->frame_count, image);
}

/* Width, height and bit depth from the BMP's header; the type is IT_WindowsBitmap. */
int CA_GetImageProperties(void *handle, void *image, struct image_properties *properties, int size)
{
    SESSION(CAMERA, handle);
    struct frame *f = frame_item(s, image);
    int32_t width, height;
    uint16_t bit_depth;
    if (f == NULL)
        return HC_InvalidHandle;
    if (size != (int)sizeof *properties)
        return fail(CAMERA, HC_InvalidParameter, "The image properties have another size.");
    if (f->size < 30 || f->bytes[0] != 'B' || f->bytes[1] != 'M')
        return fail(CAMERA, HC_Error, "The image is not a BMP file.");
    memcpy(&width, f->bytes + 18, 4);
    memcpy(&height, f->bytes + 22, 4);
    memcpy(&bit_depth, f->bytes + 28, 2);
    properties->width = width;
    properties->height = height < 0 ? -height : height;
    properties->bit_depth = bit_depth;
    properties->type = 1;
    return HC_Success;
}

int CA_GetImage(void *handle, void *image, unsigned char *buffer, uint32_t *size)
{
    SESSION(CAMERA, handle);
    struct frame *f = frame_item(s, image);
    return f ? put(f->bytes, f->size, 1, buffer, size) : HC_InvalidHandle;
}

int CA_GetSupportedOptions(void *handle, int *list, uint32_t *count)
{
    int numbers[OPTION_COUNT];
    SESSION(CAMERA, handle);
    for (size_t i = 0; i < OPTION_COUNT; i++)
        numbers[i] = options[i].option;
    return put(numbers, OPTION_COUNT, sizeof(int), list, count);
}

int CA_GetOptionRange(void *handle, int option, int range[4])
{
    SESSION(CAMERA, handle);
    const struct option_range *o = find_option(option);
    if (o == NULL)
        return fail(CAMERA, HC_InvalidParameter, "The camera has no such option.");
    range[0] = o->min;
    range[1] = o->max;
    range[2] = o->default_value;
    range[3] = o->step;
    return HC_Success;
}

int CA_SetOptionValue(void *handle, int option, int *value)
{
    SESSION(CAMERA, handle);
    const struct option_range *o = find_option(option);
    if (o == NULL || *value < o->min || *value > o->max || (*value - o->min) % o->step != 0)
        return fail(CAMERA, HC_InvalidParameter, "The value is outside the option's range or steps.");
    return HC_Success;
}

/* ---- Buttons ---- */

enum { BA_Callback = 1, BT_Barcode = 1, BT_Picture = 3, BT_PatientAlert = 11 };

typedef int (*button_proc)(int type, int extra, void *data, int size, void *user_data);
static struct { button_proc proc; void *user_data; int action; } buttons[BT_PatientAlert + 1];
static unsigned last_token;

/* HC_BUTTON_CALLBACK_DATA: a 32-byte header, then the capture. */
struct button_data {
    uint32_t complete_size, header_size, header_version, device_token, rfu[4];
    void *capture;
};

int BN_RegisterAction(int type, void **panel, int action, button_proc proc, void *user_data)
{
    if (type < BT_Barcode || type > BT_PatientAlert)
        return HC_InvalidParameter;
    buttons[type].proc = proc;
    buttons[type].user_data = user_data;
    buttons[type].action = action;
    return HC_Success;
}

int BN_UnregisterAction(int type, void **panel)
{
    if (type < BT_Barcode || type > BT_PatientAlert)
        return HC_InvalidParameter;
    if (buttons[type].proc == NULL)
        return HC_InvalidOperation;
    memset(&buttons[type], 0, sizeof buttons[type]);
    return HC_Success;
}

int BN_RedeemDeviceToken(unsigned token, void **device, unsigned timeout_ms)
{
    int status = HC_InvalidHandle;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_SESSIONS; i++) {
        if (token && sessions[i].handle && sessions[i].token == token) {
            sessions[i].token = 0;
            *device = (void *)(intptr_t)sessions[i].handle;
            status = HC_Success;
        }
    }
    pthread_mutex_unlock(&lock);
    return status;
}

/*
 * The stand-in's own: a test or the example calls it where a person would press the button.
 * With BA_Callback the barcode, RFID or picture button makes its device capture into a new
 * session, whose token comes with the data; a token not redeemed in the callback is dropped.
 * Returns what the callback returned; a button that is not registered calls nothing.
 */
int STUB_PressButton(int type)
{
    if (type < BT_Barcode || type > BT_PatientAlert || buttons[type].proc == NULL)
        return HC_Success;
    if (buttons[type].action != BA_Callback || type > BT_Picture)
        return buttons[type].proc(type, 0, NULL, 0, buttons[type].user_data);

    load_scene();
    pthread_mutex_lock(&lock);
    struct session *s = open_session(type - BT_Barcode);
    if (s)
        s->token = ++last_token;
    pthread_mutex_unlock(&lock);
    if (s == NULL)
        return HC_Error;
    if (s->kind == BARCODE) {
        memcpy(s->types, supported_types, sizeof supported_types);
        s->type_count = TYPE_COUNT;
        decode_barcodes(s);
    } else if (s->kind == RFID) {
        read_tags(s);
    } else {
        capture_frame(s);
    }
    int handle = s->handle;
    struct button_data data = { sizeof data, 32, 1, s->token, { 0 }, s };
    int status = buttons[type].proc(type, 0, &data, sizeof data, buttons[type].user_data);
    if (s->handle == handle && s->token)
        release(s->kind, (void *)(intptr_t)handle);
    return status;
}
