/*
 * Stand-in for the native audio engine ("CantabileCore"): it makes no sound and opens no device.
 *
 * The program drives its engine through the entry points below. This stand-in keeps the objects
 * it is asked to make and their values (a value set on a property reads back from it, lists hold
 * what is inserted), calls back at once where the caller waits for a callback, lists one
 * stand-in audio driver with its channels, sample rates and buffer sizes, keeps blobs and the
 * real-time heap, and evaluates the expressions and curves the program compiles for it.
 * A plugin file is any file named *.vst3: of it the stand-in makes a plain pass-through plugin
 * (see "plugins" below); other files are refused with an error code.
 *
 * Built with gcc as libCantabileCore.so (tests on Linux) and with x86_64-w64-mingw32-gcc as
 * CantabileCore.dll (the program under Wine); see build.sh.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>
#include <math.h>
#include <time.h>

#ifdef _WIN32
#include <windows.h>
#define API __declspec(dllexport)
#else
#include <unistd.h>
#define API __attribute__((visibility("default")))
#endif

typedef int BOOL32;            /* a C# bool parameter: four bytes */
typedef unsigned char BOOL8;   /* a C# bool returned as [MarshalAs(UnmanagedType.I1)] */

/* ---------------------------------------------------------------- objects and their values */

enum { V_NONE, V_INT, V_DOUBLE, V_STRING, V_PTR, V_BYTES };

typedef struct {
    int prop;
    intptr_t key;              /* index or object id of keyed properties, else 0 */
    int kind;
    int64_t i;
    double d;
    char *s;
    unsigned char *bytes;
    int nbytes;
} Value;

typedef struct Object {
    int function;              /* the NativeFunction it was made as; -1 for a driver */
    intptr_t instanceId;
    int refs;
    Value *values;
    int nvalues, capvalues;
    void **items;              /* the object's list */
    int nitems, capitems;
    void (*keepAlive)(BOOL32);
    char *name;
    int flag;
    int driverKind;            /* stand-in driver only */
    int channelEnabled[2][8];
    int state;                 /* host: open; clock: open; transport: playing */
    struct Object *owner;      /* transport item: the transport it is current on */
    int running;               /* host: running; clock: started */
    void (**posted)(void);     /* host: actions posted to its loop */
    int nposted, capposted;
} Object;

static char *dupstr(const char *s)
{
    if (!s)
        return NULL;
    size_t n = strlen(s) + 1;
    char *r = malloc(n);
    memcpy(r, s, n);
    return r;
}

static Value *findValue(Object *o, int prop, intptr_t key)
{
    for (int i = 0; i < o->nvalues; i++)
        if (o->values[i].prop == prop && o->values[i].key == key)
            return &o->values[i];
    return NULL;
}

/* A keyed read falls back to the plain value of the property. */
static Value *readValue(Object *o, int prop, intptr_t key)
{
    Value *v = o ? findValue(o, prop, key) : NULL;
    if (!v && o && key != 0)
        v = findValue(o, prop, 0);
    return v;
}

static Value *writeValue(Object *o, int prop, intptr_t key, int kind)
{
    Value *v = findValue(o, prop, key);
    if (!v) {
        if (o->nvalues == o->capvalues) {
            o->capvalues = o->capvalues ? o->capvalues * 2 : 8;
            o->values = realloc(o->values, sizeof(Value) * o->capvalues);
        }
        v = &o->values[o->nvalues++];
        memset(v, 0, sizeof(*v));
        v->prop = prop;
        v->key = key;
    }
    free(v->s);
    free(v->bytes);
    v->s = NULL;
    v->bytes = NULL;
    v->nbytes = 0;
    v->kind = kind;
    return v;
}

static int behaviour(Object *o, int prop, int hasValue, intptr_t value, intptr_t *result);

static intptr_t setInt(Object *o, int prop, intptr_t key, int64_t n)
{
    intptr_t r;
    if (!o)
        return 0;
    if (key == 0 && behaviour(o, prop, 1, (intptr_t)n, &r))
        return r;
    Value *v = writeValue(o, prop, key, V_INT);
    v->i = n;
    v->d = (double)n;
    return (intptr_t)n;
}

static intptr_t setDouble(Object *o, int prop, double d)
{
    if (!o)
        return 0;
    Value *v = writeValue(o, prop, 0, V_DOUBLE);
    v->d = d;
    v->i = (int64_t)d;
    return (intptr_t)v->i;
}

static Object *newObject(int function, intptr_t instanceId)
{
    Object *o = calloc(1, sizeof(Object));
    o->function = function;
    o->instanceId = instanceId;
    o->refs = 1;
    return o;
}

static void freeObject(Object *o)
{
    for (int i = 0; i < o->nvalues; i++) {
        free(o->values[i].s);
        free(o->values[i].bytes);
    }
    free(o->values);
    free(o->items);
    free(o->name);
    free(o->posted);
    free(o);
}

/* ---------------------------------------------------------------- kinds with a behaviour of their own */

/* Numbers of NativeFunction (002_Cantabile/src/NativeFunction.cs) and the transport's bare 54. */
enum { F_DRIVER = -1, F_CLOCK = 1, F_CURVEMAPPING = 7, F_HOST = 9, F_METRONOME = 29, F_CLIP = 38, F_PROXY = 52, F_TRANSPORT = 54, F_EVENTSINK = 71 };
/* A plugin (made by Vst2Plugin_construct) and the scanner's module object (NativeObjectType.Module). */
enum { F_PLUGIN = -2, F_MODULE = 104 };
static int pluginBehaviour(Object *o, int prop, int hasValue, intptr_t value, intptr_t *result);
static intptr_t moduleLoad(Object *o, const char *path);
static void pluginValueText(Object *o, int index, char *text, size_t cap);
static void pluginSaveState(Object *o, void (*cb)(int, const void *));
static void pluginLoadState(Object *o, int len, const void *buffer);

/* The stand-in driver reports itself active and selectable (DeviceFlags). */
#define DRIVER_FLAGS (1 | 4)
#define DRIVER_BUFFER_SIZE 256
#define DRIVER_SAMPLE_RATE 44100

/* Host callback reasons (CallbackReason.cs). */
enum { R_ACTIVATE, R_OPENED, R_TICK, R_CLOSED, R_REGISTER, R_RELEASE };

typedef void (*HostCallback)(int reason, intptr_t data);
typedef BOOL32 (*Condition)(void);

static void sleepMs(int ms)
{
#ifdef _WIN32
    Sleep(ms);
#else
    struct timespec t = { 0, ms * 1000000L };
    nanosleep(&t, NULL);
#endif
}

static intptr_t storedPtr(Object *o, int prop)
{
    Value *v = findValue(o, prop, 0);
    return v ? (intptr_t)v->i : 0;
}

static double storedDouble(Object *o, int prop, double fallback)
{
    Value *v = findValue(o, prop, 0);
    return v ? v->d : fallback;
}

static void hostNotify(Object *host, int reason)
{
    HostCallback cb = (HostCallback)storedPtr(host, 0);
    if (cb)
        cb(reason, 0);
}

/* Runs the actions posted so far (an action may post more; those run on the next pass). */
static int hostDrain(Object *host)
{
    int n = host->nposted;
    if (n == 0)
        return 0;
    void (**actions)(void) = malloc(sizeof(void *) * n);
    memcpy(actions, host->posted, sizeof(void *) * n);
    memmove(host->posted, host->posted + n, sizeof(void *) * (host->nposted - n));
    host->nposted -= n;
    for (int i = 0; i < n; i++)
        actions[i]();
    free(actions);
    return n;
}

static void hostPost(Object *host, intptr_t action)
{
    if (host->nposted == host->capposted) {
        host->capposted = host->capposted ? host->capposted * 2 : 16;
        host->posted = realloc(host->posted, sizeof(void *) * host->capposted);
    }
    host->posted[host->nposted++] = (void (*)(void))action;
}

/*
 * The calls of the kinds that do more than keep a value. Returns 1 and the result when the call
 * is handled here; otherwise the value is kept as for any object.
 */
/* The tempo of a transport item: the metronome's at 2, a clip's at 2003 (ActivatableHandle kinds). */
static double itemTempo(Object *item)
{
    if (!item)
        return 0;
    if (item->function == F_METRONOME)
        return storedDouble(item, 2, 120);
    if (item->function == F_CLIP)
        return storedDouble(item, 2003, 120);
    return 0;
}

/* The transport's song position (EventFrame): its tempo comes first. */
typedef struct { double tempo; } SongPositionHead;

static int behaviour(Object *o, int prop, int hasValue, intptr_t value, intptr_t *result)
{
    *result = 0;
    if (prop == 1001 && !hasValue) {                                        /* item: transport state */
        *result = o->owner && o->owner->state ? 1 : 0;                       /* Playing, else Stopped */
        return 1;
    }
    switch (o->function) {
    case F_HOST:
        switch (prop) {
        case 2: o->running = 0; return 1;                                   /* suspend */
        case 3: o->running = o->state; return 1;                            /* resume */
        case 4: *result = o->running; return 1;                             /* is running */
        case 5: if (value) hostPost(o, value); return 1;                    /* post */
        case 6: return 1;                                                   /* activate */
        case 8: o->state = o->running = 1; hostNotify(o, R_OPENED); return 1;   /* open */
        case 9:                                                             /* close */
            if (o->state) {
                o->state = o->running = 0;
                hostNotify(o, R_CLOSED);
            }
            return 1;
        case 11: if (!value) return 1; hostPost(o, value); *result = 1; return 1;   /* try post */
        case 12: *result = o->nposted; return 1;                            /* pending */
        case 13: {                                                          /* run until */
            Condition cond = (Condition)value;
            int ticks = 0;
            while (cond && !cond()) {
                if (hostDrain(o) == 0) {
                    if (++ticks % 10 == 0)
                        hostNotify(o, R_TICK);
                    sleepMs(1);
                }
            }
            return 1;
        }
        }
        return 0;
    case F_CLOCK:
        switch (prop) {
        case 7: o->state = storedPtr(o, 2) != 0; *result = o->state; return 1;  /* open: needs a device */
        case 8: o->state = o->running = 0; return 1;                        /* close */
        case 9: o->running = o->state; return 1;                            /* start */
        case 16: *result = o->state; return 1;                              /* connected */
        case 17: o->running = 0; return 1;                                  /* stop */
        }
        return 0;
    case F_DRIVER:
        switch (prop) {
        case 0: *result = DRIVER_FLAGS; return 1;                               /* flags */
        case 4: *result = o->state; return 1;                                   /* state */
        case 5: *result = findValue(o, 3, 0) ? storedPtr(o, 3) : DRIVER_BUFFER_SIZE; return 1;  /* buffer size set at 3 */
        case 8: *result = findValue(o, 6, 0) ? storedPtr(o, 6) : DRIVER_SAMPLE_RATE; return 1;  /* sample rate set at 6 */
        case 9: return 1;                                                       /* refresh */
        case 1003: return 1;                                                    /* test driver: block queued (Ok) */
        }
        return 0;
    case F_PROXY:
        switch (prop) {
        case 7: o->running = 1; return 1;                                       /* start */
        case 8: o->running = 0; return 1;                                       /* stop */
        case 9: if (!value) return 1; ((void (*)(void))value)(); *result = 1; return 1;  /* post: runs at once */
        }
        return 0;
    case F_EVENTSINK:
        return prop == 2;                                                   /* take next event: none routed in */
    case F_PLUGIN:
        return pluginBehaviour(o, prop, hasValue, value, result);
    case F_TRANSPORT:
        switch (prop) {
        case 1: *result = storedPtr(o, 0) != 0; return 1;                   /* can be controlled: has a current item */
        case 2: o->state = 1; return 1;                                     /* play */
        case 3: case 4: o->state = 0; return 1;                             /* pause, stop */
        case 5: case 6: o->state = !o->state; return 1;                     /* toggle play/pause, play/stop */
        case 0: {                                                           /* current item: stored too */
            Object *old = (Object *)storedPtr(o, 0);
            if (old && old->owner == o)
                old->owner = NULL;
            if (value)
                ((Object *)value)->owner = o;
            return 0;
        }
        case 10:                                                            /* song position */
            if (value)
                ((SongPositionHead *)value)->tempo = itemTempo((Object *)storedPtr(o, 0));
            return 1;
        }
        return 0;
    }
    (void)hasValue;
    return 0;
}

/*
 * A curve mapping maps its input range (0, 1) onto its output range (2, 3), clamped to the input
 * range; the stand-in draws every curve kind (4, 5) as a straight line.
 */
static double curveMap(Object *o, double value)
{
    double inMin = storedDouble(o, 0, 0), inMax = storedDouble(o, 1, 127);
    double outMin = storedDouble(o, 2, 0), outMax = storedDouble(o, 3, 127);
    if (inMax == inMin)
        return outMin;
    double t = (value - inMin) / (inMax - inMin);
    t = t < 0 ? 0 : (t > 1 ? 1 : t);
    return outMin + t * (outMax - outMin);
}

API intptr_t Interop_Construct(int function, intptr_t instanceId)
{
    return (intptr_t)newObject(function, instanceId);
}

API void Interop_release(Object *o)
{
    if (o && --o->refs <= 0)
        freeObject(o);
}

API void Interop_dispose(Object *o)
{
    if (o)
        o->keepAlive = NULL;
}

API void Interop_setKeepAliveCallback(Object *o, void (*cb)(BOOL32))
{
    if (o)
        o->keepAlive = cb;
}

API intptr_t Interop_invoke(Object *o, int prop)
{
    intptr_t r;
    if (o && behaviour(o, prop, 0, 0, &r))
        return r;
    Value *v = readValue(o, prop, 0);
    if (!v)
        return 0;
    return (intptr_t)v->i;
}

API intptr_t Interop_InvokeBool(Object *o, int prop, BOOL32 value) { return setInt(o, prop, 0, value ? 1 : 0); }
API intptr_t Interop_InvokeInt(Object *o, int prop, int value) { return setInt(o, prop, 0, value); }
API intptr_t Interop_InvokeInt64(Object *o, int prop, int64_t value) { return setInt(o, prop, 0, value); }
API intptr_t Interop_InvokeFloat(Object *o, int prop, float value) { return setDouble(o, prop, value); }
API intptr_t Interop_InvokeDouble(Object *o, int prop, double value) { return setDouble(o, prop, value); }

API intptr_t Interop_InvokeString(Object *o, int prop, const char *value)
{
    if (!o)
        return 0;
    if (o->function == F_MODULE && prop == 1)
        return moduleLoad(o, value);
    Value *v = writeValue(o, prop, 0, V_STRING);
    v->s = dupstr(value);
    return 0;
}

static intptr_t setPtr(Object *o, int prop, intptr_t key, intptr_t p)
{
    intptr_t r;
    if (!o)
        return 0;
    if (key == 0 && behaviour(o, prop, 1, p, &r))
        return r;
    Value *v = writeValue(o, prop, key, V_PTR);
    v->i = p;
    return p;
}

API intptr_t Interop_InvokeObject(Object *o, int prop, intptr_t value) { return setPtr(o, prop, 0, value); }
API intptr_t Interop_InvokePtr(Object *o, int prop, intptr_t value) { return setPtr(o, prop, 0, value); }
API intptr_t Interop_InvokeIntPtr(Object *o, int prop, int index, intptr_t value) { return setPtr(o, prop, index, value); }
API intptr_t Interop_InvokePtrPtr(Object *o, int prop, intptr_t objectId, intptr_t value) { return setPtr(o, prop, objectId, value); }

API void Interop_GetString(Object *o, int prop, int index, void (*cb)(const char *))
{
    char text[32];
    if (o && o->function == F_PLUGIN && prop == 68 && cb) {
        pluginValueText(o, index, text, sizeof(text));
        cb(text);
        return;
    }
    Value *v = readValue(o, prop, index);
    if (cb)
        cb(v && v->s ? v->s : "");
}

API float Interop_GetFloat(Object *o, int prop, int index)
{
    Value *v = readValue(o, prop, index);
    return v ? (float)v->d : 0.0f;
}

API double Interop_GetDouble(Object *o, int prop, int index)
{
    Value *v = readValue(o, prop, index);
    return v ? v->d : 0.0;
}

API double Interop_GetDoublePtr(Object *o, int prop, intptr_t extra)
{
    Value *v = readValue(o, prop, extra);
    return v ? v->d : 0.0;
}

/* A curve mapping maps the value (see curveMap); other objects pass it through unchanged. */
API double Interop_ConvertDouble(Object *o, int prop, double value)
{
    if (o && o->function == F_CURVEMAPPING && prop == 6)
        return curveMap(o, value);
    return value;
}

API int64_t Interop_GetInt64(Object *o, int prop, int64_t key)
{
    Value *v = readValue(o, prop, (intptr_t)key);
    return v ? v->i : 0;
}

API int Interop_GetByteArray(Object *o, int prop, void (*cb)(int, const void *))
{
    static unsigned char empty;
    if (o && o->function == F_PLUGIN && (prop == 23 || prop == 24) && cb) {
        pluginSaveState(o, cb);
        return 0;
    }
    Value *v = readValue(o, prop, 0);
    if (cb) {
        if (v && v->kind == V_BYTES && v->nbytes > 0)
            cb(v->nbytes, v->bytes);
        else
            cb(0, &empty);
    }
    return 0;
}

API int Interop_SetByteArray(Object *o, int prop, int len, const void *buffer)
{
    if (!o)
        return 1;
    if (o->function == F_PLUGIN && (prop == 27 || prop == 28)) {
        pluginLoadState(o, len, buffer);
        return 0;
    }
    Value *v = writeValue(o, prop, 0, V_BYTES);
    if (len > 0 && buffer) {
        v->bytes = malloc(len);
        memcpy(v->bytes, buffer, len);
        v->nbytes = len;
    }
    return 0;
}

static void growItems(Object *o, int n)
{
    if (n > o->capitems) {
        while (o->capitems < n)
            o->capitems = o->capitems ? o->capitems * 2 : 8;
        o->items = realloc(o->items, sizeof(void *) * o->capitems);
    }
}

API void Interop_InsertItem(Object *o, int index, void *item)
{
    if (!o)
        return;
    if (index < 0 || index > o->nitems)
        index = o->nitems;
    growItems(o, o->nitems + 1);
    memmove(&o->items[index + 1], &o->items[index], sizeof(void *) * (o->nitems - index));
    o->items[index] = item;
    o->nitems++;
}

API void Interop_UpdateItem(Object *o, int index, void *item)
{
    if (o && index >= 0 && index < o->nitems)
        o->items[index] = item;
}

API void Interop_RemoveItem(Object *o, int index, void *item)
{
    if (!o)
        return;
    if (index < 0 || index >= o->nitems || (item && o->items[index] != item)) {
        for (index = 0; index < o->nitems && o->items[index] != item; index++)
            ;
        if (index == o->nitems)
            return;
    }
    memmove(&o->items[index], &o->items[index + 1], sizeof(void *) * (o->nitems - index - 1));
    o->nitems--;
}

API void Interop_MoveItem(Object *o, int from, int to)
{
    if (!o || from < 0 || from >= o->nitems || to < 0 || to >= o->nitems)
        return;
    void *item = o->items[from];
    Interop_RemoveItem(o, from, item);
    Interop_InsertItem(o, to, item);
}

API intptr_t Interop_SetDebugName(Object *o, const char *value)
{
    if (o) {
        free(o->name);
        o->name = dupstr(value);
    }
    return 0;
}

API intptr_t Interop_SetDebugFlag(Object *o, BOOL32 value)
{
    if (o)
        o->flag = value ? 1 : 0;
    return 0;
}

/* Window titles belong to the host window; the stand-in keeps the last one. */
static char *g_title;
API void Interop_SetTitle(const char *title)
{
    free(g_title);
    g_title = dupstr(title);
}

/* Error codes: 0 none; 1 not a plugin file of the stand-in's (a .vst3 file); 2 unknown driver. */
API void Interop_GetErrorString(int code, void (*cb)(const char *))
{
    if (!cb)
        return;
    switch (code) {
    case 0: cb("No error"); break;
    case 1: cb("Not a plugin file: the stand-in engine loads files named *.vst3"); break;
    case 2: cb("Unknown audio driver"); break;
    default: cb("Error"); break;
    }
}

/* ---------------------------------------------------------------- the stand-in audio driver */

/* Listed as a WASAPI output device: the kind the program takes when no driver is chosen */
enum { KIND_WASAPI_OUT = 4 };
static const char *g_inputs[] = { "Input 1", "Input 2" };
static const char *g_outputs[] = { "Output 1", "Output 2" };
static const int g_sampleRates[] = { 44100, 48000, 96000 };
static const int g_bufferSizes[] = { 64, 128, 256, 512, 1024 };
#define COUNT(a) ((int)(sizeof(a) / sizeof((a)[0])))

API void EnumerateAudioDrivers(void (*cb)(int kind, const char *id, const char *name, const char *instanceId))
{
    if (cb)
        cb(KIND_WASAPI_OUT, "", "Stand-in driver (no sound)", "standin");
}

API intptr_t AudioDriver_construct(intptr_t host, int kind, const char *id, const char *name, const char *instanceId)
{
    (void)name;
    /* No ASIO (3) or WASAPI (4) device is here but the stand-in's own; the other kinds open on it.
       A WASAPI output device has an empty id and its device id last (as the settings load it). */
    const char *device = kind == KIND_WASAPI_OUT ? instanceId : id;
    if ((kind == 3 || kind == 4) && (!device || strcmp(device, "standin") != 0))
        return 0;
    Object *o = newObject(F_DRIVER, host);
    o->driverKind = kind;
    return (intptr_t)o;
}

API void AudioDriver_EnumInputChannels(Object *driver, void (*cb)(int, const char *))
{
    for (int i = 0; cb && driver && i < COUNT(g_inputs); i++)
        cb(i, g_inputs[i]);
}

API void AudioDriver_EnumOutputChannels(Object *driver, void (*cb)(int, const char *))
{
    for (int i = 0; cb && driver && i < COUNT(g_outputs); i++)
        cb(i, g_outputs[i]);
}

API void AudioDriver_EnableChannel(Object *driver, BOOL32 isInput, int channel, BOOL32 enabled)
{
    if (driver && channel >= 0 && channel < 8)
        driver->channelEnabled[isInput ? 0 : 1][channel] = enabled ? 1 : 0;
}

API void AudioDriver_EnumSampleRates(Object *driver, void (*cb)(int))
{
    for (int i = 0; cb && driver && i < COUNT(g_sampleRates); i++)
        cb(g_sampleRates[i]);
}

API void AudioDriver_EnumBufferSizes(Object *driver, void (*cb)(int))
{
    for (int i = 0; cb && driver && i < COUNT(g_bufferSizes); i++)
        cb(g_bufferSizes[i]);
}

/* ---------------------------------------------------------------- real-time heap and blobs */

API void *RtHeapAlloc(int cb) { return calloc(1, cb > 0 ? cb : 1); }
API void RtHeapFree(void *p) { free(p); }

typedef struct { int refs; uint32_t size; int64_t pad; } BlobHeader;   /* the data follows */
#define BLOB(p) (((BlobHeader *)(p)) - 1)

API void *BlobAlloc(const void *transfer, int size)
{
    if (size < 0)
        size = 0;
    BlobHeader *h = malloc(sizeof(BlobHeader) + size + 1);
    h->refs = 0;
    h->size = (uint32_t)size;
    if (transfer && size)
        memcpy(h + 1, transfer, size);
    return h + 1;
}

API uint32_t BlobSize(void *blob) { return blob ? BLOB(blob)->size : 0; }
API void BlobRetain(void *blob) { if (blob) BLOB(blob)->refs++; }
API void *BlobCopy(void *blob) { return blob ? BlobAlloc(blob, (int)BLOB(blob)->size) : NULL; }

API void BlobRelease(void *blob)
{
    if (blob && --BLOB(blob)->refs <= 0)
        free(BLOB(blob));
}

API void *BlobTransferOut(void *blob)
{
    if (blob)
        BLOB(blob)->refs--;
    return blob;
}

/* ---------------------------------------------------------------- expressions and curves */

/* The node types, in the order of the program's ExprNodeType. */
enum {
    N_ADD, N_SUB, N_MUL, N_DIV,
    N_EQ, N_NE, N_LT, N_LE, N_GT, N_GE,
    N_AND, N_OR, N_TERNARY, N_NEGATE, N_NOT,
    N_ABS, N_ACOS, N_ASIN, N_ATAN, N_ATAN2, N_CEIL, N_CLAMP, N_COS, N_COSH, N_EXP, N_FLOOR,
    N_LOG, N_LOG10, N_MIN, N_MAX, N_POW, N_ROUND, N_SIN, N_SINH, N_SQRT, N_TAN, N_TANH,
    N_TRUNCATE, N_ISNAN, N_ISINF, N_TODB, N_FROMDB,
    N_LITERAL = 1000, N_ARG, N_CALL
};

typedef struct Node {
    int type;
    double value;              /* literal */
    int index;                 /* argument or function id */
    struct Node *a[3];
    struct Node **args;        /* call arguments */
    int nargs;
} Node;

#define MAX_FUNCS 256
#define MAX_FRAMES 64
#define MAX_ARGS 16

typedef struct {
    Node *funcs[MAX_FUNCS];
    double frames[MAX_FRAMES][MAX_ARGS];
    int counts[MAX_FRAMES];
    int depth;
} Context;

typedef struct { Context *context; } Curve;

static Node *newNode(int type)
{
    Node *n = calloc(1, sizeof(Node));
    n->type = type;
    return n;
}

API Context *ExprCreateContext(void) { return calloc(1, sizeof(Context)); }
API void ExprDelete(Context *c) { free(c); }

API void ExprRegisterFunction(Context *c, int id, Node *func)
{
    if (c && id >= 0 && id < MAX_FUNCS)
        c->funcs[id] = func;
}

API void ExprPushArgs(Context *c, const double *args, int count)
{
    if (!c || c->depth >= MAX_FRAMES)
        return;
    if (count > MAX_ARGS)
        count = MAX_ARGS;
    for (int i = 0; i < count; i++)
        c->frames[c->depth][i] = args[i];
    c->counts[c->depth] = count;
    c->depth++;
}

API void ExprPopArgs(Context *c)
{
    if (c && c->depth > 0)
        c->depth--;
}

API Node *ExprCreateLiteralNode(double value)
{
    Node *n = newNode(N_LITERAL);
    n->value = value;
    return n;
}

API Node *ExprCreateArgNode(int arg)
{
    Node *n = newNode(N_ARG);
    n->index = arg;
    return n;
}

API Node *ExprCreateNode(int type, Node *a1, Node *a2, Node *a3)
{
    Node *n = newNode(type);
    n->a[0] = a1;
    n->a[1] = a2;
    n->a[2] = a3;
    return n;
}

API Node *ExprCreateCallNode(int func, Node **args, int count)
{
    Node *n = newNode(N_CALL);
    n->index = func;
    n->nargs = count;
    if (count > 0) {
        n->args = malloc(sizeof(Node *) * count);
        memcpy(n->args, args, sizeof(Node *) * count);
    }
    return n;
}

static int truth(double d) { return d != 0 && !isnan(d); }

static double eval(Node *n, Context *c)
{
    if (!n)
        return 0;
    double x = 0, y = 0;
    switch (n->type) {
    case N_LITERAL:
        return n->value;
    case N_ARG:
        if (c && c->depth > 0 && n->index >= 0 && n->index < c->counts[c->depth - 1])
            return c->frames[c->depth - 1][n->index];
        return NAN;
    case N_CALL: {
        if (!c || n->index < 0 || n->index >= MAX_FUNCS || !c->funcs[n->index])
            return NAN;
        double args[MAX_ARGS];
        int count = n->nargs < MAX_ARGS ? n->nargs : MAX_ARGS;
        for (int i = 0; i < count; i++)
            args[i] = eval(n->args[i], c);
        ExprPushArgs(c, args, count);
        double r = eval(c->funcs[n->index], c);
        ExprPopArgs(c);
        return r;
    }
    case N_AND:
        return truth(eval(n->a[0], c)) && truth(eval(n->a[1], c)) ? 1 : 0;
    case N_OR:
        return truth(eval(n->a[0], c)) || truth(eval(n->a[1], c)) ? 1 : 0;
    case N_TERNARY:
        return truth(eval(n->a[0], c)) ? eval(n->a[1], c) : eval(n->a[2], c);
    }
    x = eval(n->a[0], c);
    if (n->a[1])
        y = eval(n->a[1], c);
    switch (n->type) {
    case N_ADD: return x + y;
    case N_SUB: return x - y;
    case N_MUL: return x * y;
    case N_DIV: return x / y;
    case N_EQ: return x == y ? 1 : 0;
    case N_NE: return x != y ? 1 : 0;
    case N_LT: return x < y ? 1 : 0;
    case N_LE: return x <= y ? 1 : 0;
    case N_GT: return x > y ? 1 : 0;
    case N_GE: return x >= y ? 1 : 0;
    case N_NEGATE: return -x;
    case N_NOT: return truth(x) ? 0 : 1;
    case N_ABS: return fabs(x);
    case N_ACOS: return acos(x);
    case N_ASIN: return asin(x);
    case N_ATAN: return atan(x);
    case N_ATAN2: return atan2(x, y);
    case N_CEIL: return ceil(x);
    case N_CLAMP: {
        double hi = eval(n->a[2], c);
        return x < y ? y : (x > hi ? hi : x);
    }
    case N_COS: return cos(x);
    case N_COSH: return cosh(x);
    case N_EXP: return exp(x);
    case N_FLOOR: return floor(x);
    case N_LOG: return n->a[1] ? log(x) / log(y) : log(x);
    case N_LOG10: return log10(x);
    case N_MIN: return x < y ? x : y;
    case N_MAX: return x > y ? x : y;
    case N_POW: return pow(x, y);
    case N_ROUND: return nearbyint(x);
    case N_SIN: return sin(x);
    case N_SINH: return sinh(x);
    case N_SQRT: return sqrt(x);
    case N_TAN: return tan(x);
    case N_TANH: return tanh(x);
    case N_TRUNCATE: return trunc(x);
    case N_ISNAN: return isnan(x) ? 1 : 0;
    case N_ISINF: return isinf(x) ? 1 : 0;
    case N_TODB: {
        double db = 20 * log10(x);
        return n->a[1] && db <= y ? -INFINITY : db;
    }
    case N_FROMDB:
        return n->a[1] && x <= y ? 0 : pow(10, x / 20);
    }
    return NAN;
}

API double ExprEvaluate(Node *expr, Context *c) { return eval(expr, c); }

/* A curve maps through the context's function 0 (scalar to position) and 1 (position to scalar). */
API Curve *ExprCreateCurve(Context *c)
{
    Curve *curve = calloc(1, sizeof(Curve));
    curve->context = c;
    return curve;
}

static double callFunc(Curve *curve, int id, double x)
{
    if (!curve || !curve->context || !curve->context->funcs[id])
        return x;
    ExprPushArgs(curve->context, &x, 1);
    double r = eval(curve->context->funcs[id], curve->context);
    ExprPopArgs(curve->context);
    return r;
}

API double ExprScalarToPosition(Curve *curve, double x) { return callFunc(curve, 0, x); }
API double ExprPositionToScalar(Curve *curve, double x) { return callFunc(curve, 1, x); }

/* ---------------------------------------------------------------- SysEx macros */

#define MAX_MACROS 64
static char *g_macroNames[MAX_MACROS], *g_macroValues[MAX_MACROS];
static int g_nmacros;

API void SysExMacros_AddMacro(const char *macro, const char *value)
{
    if (!macro)
        return;
    for (int i = 0; i < g_nmacros; i++)
        if (strcmp(g_macroNames[i], macro) == 0) {
            free(g_macroValues[i]);
            g_macroValues[i] = dupstr(value ? value : "");
            return;
        }
    if (g_nmacros < MAX_MACROS) {
        g_macroNames[g_nmacros] = dupstr(macro);
        g_macroValues[g_nmacros++] = dupstr(value ? value : "");
    }
}

static const char *macroValue(const char *name, size_t len)
{
    for (int i = 0; i < g_nmacros; i++)
        if (strlen(g_macroNames[i]) == len && strncmp(g_macroNames[i], name, len) == 0)
            return g_macroValues[i];
    return NULL;
}

/* Expands the macro names in the text (repeatedly, to a depth of 8), then reads it as hex bytes. */
static int expandBytes(const char *input, unsigned char *out, int cap, int depth)
{
    int n = 0;
    const char *p = input;
    while (*p) {
        if (*p == ' ' || *p == '\t' || *p == ',') { p++; continue; }
        const char *start = p;
        while (*p && *p != ' ' && *p != '\t' && *p != ',')
            p++;
        size_t len = (size_t)(p - start);
        const char *value = macroValue(start, len);
        if (value) {
            if (depth >= 8)
                return -1;
            int m = expandBytes(value, out ? out + n : NULL, cap - n, depth + 1);
            if (m < 0)
                return -1;
            n += m;
            continue;
        }
        if (len > 2 || len == 0)
            return -1;
        char hex[3] = { 0 };
        memcpy(hex, start, len);
        char *end;
        long b = strtol(hex, &end, 16);
        if (*end || n >= cap)
            return -1;
        if (out)
            out[n] = (unsigned char)b;
        n++;
    }
    return n;
}

API BOOL8 SysExMacros_Expand(const char *input, void (*cb)(int, const void *))
{
    unsigned char buf[4096];
    int n = input ? expandBytes(input, buf, sizeof(buf), 0) : -1;
    if (n < 0)
        return 0;
    if (cb)
        cb(n, buf);
    return 1;
}

/* Calls back once for each macro name found in the input, with its place in the text. */
API BOOL8 SysExMacros_Parse(const char *input, void (*cb)(int, intptr_t, const char *))
{
    if (!input)
        return 0;
    unsigned char buf[4096];
    if (expandBytes(input, buf, sizeof(buf), 0) < 0)
        return 0;
    const char *p = input;
    int index = 0;
    while (*p) {
        if (*p == ' ' || *p == '\t' || *p == ',') { p++; continue; }
        const char *start = p;
        while (*p && *p != ' ' && *p != '\t' && *p != ',')
            p++;
        if (macroValue(start, (size_t)(p - start)) && cb) {
            char name[256];
            size_t len = (size_t)(p - start) < sizeof(name) - 1 ? (size_t)(p - start) : sizeof(name) - 1;
            memcpy(name, start, len);
            name[len] = 0;
            cb(index, (intptr_t)(start - input), name);
        }
        index++;
    }
    return 1;
}

API void DeleteReapeaksFile(const char *path)
{
    if (!path)
        return;
    size_t n = strlen(path);
    char *peaks = malloc(n + 8);
    memcpy(peaks, path, n);
    strcpy(peaks + n, ".reapeaks");
    remove(peaks);
    free(peaks);
}

/* ---------------------------------------------------------------- plugins: a plain pass-through */

/*
 * A plugin file is any file whose name ends in .vst3 (what is in it is not read): the scanner's
 * module object loads it, and Vst2Plugin_construct makes of it a plugin that passes its audio
 * through, named after the file: a VST3 effect with one stereo bus in and out, one MIDI port in
 * and out, one program and PLUGIN_PARAMS parameters (values 0 to 1) that read back as set. Its
 * state (the program and the values) is saved and loaded as bytes. Other files are refused
 * (error 1).
 */
#define PLUGIN_PARAMS 4
#define PARAM_DEFAULT 0.5
#define PLUGIN_VENDOR "Stand-in engine"

typedef struct { int index; double value; } ParameterValue;        /* PluginInstance.ParameterValue */
typedef struct { const char *name; } ItemName;                     /* PluginInstance.ItemName */
typedef struct { const char *name; int channelCount; uint64_t arrangement; int flags; } AudioPortInfo;
typedef struct { int32_t program; int32_t count; double values[PLUGIN_PARAMS]; } PluginState;

static int isPluginFile(const char *path)
{
    static const char ext[] = ".vst3";
    size_t n = path ? strlen(path) : 0;
    if (n < sizeof(ext) - 1)
        return 0;
    for (size_t i = 0; i < sizeof(ext) - 1; i++)
        if (tolower((unsigned char)path[n - (sizeof(ext) - 1) + i]) != ext[i])
            return 0;
    FILE *f = fopen(path, "rb");
    if (f)
        fclose(f);
    return f != NULL;
}

/* The file's name without its folder and extension: the plugin's name and id. */
static void baseName(const char *path, char *name, size_t cap)
{
    const char *start = path;
    for (const char *p = path; *p; p++)
        if (*p == '/' || *p == '\\')
            start = p + 1;
    const char *dot = strrchr(start, '.');
    size_t n = dot ? (size_t)(dot - start) : strlen(start);
    if (n >= cap)
        n = cap - 1;
    memcpy(name, start, n);
    name[n] = 0;
}

static void keepString(Object *o, int prop, intptr_t key, const char *s) { writeValue(o, prop, key, V_STRING)->s = dupstr(s); }
static void keepInt(Object *o, int prop, int64_t n) { Value *v = writeValue(o, prop, 0, V_INT); v->i = n; v->d = (double)n; }
static void keepParameter(Object *o, int index, double d) { writeValue(o, 16, index, V_DOUBLE)->d = d; }

static double parameterValue(Object *o, int index)
{
    Value *v = findValue(o, 16, index);
    return v ? v->d : 0;
}

/* The module object's load (slot 1, ModuleHandle.cs): 0 and what it reports, or error 1. */
static intptr_t moduleLoad(Object *o, const char *path)
{
    if (!isPluginFile(path))
        return 1;
    char name[256];
    baseName(path, name, sizeof(name));
    keepString(o, 2, 0, name);                                          /* product */
    keepString(o, 3, 0, "1.0");                                         /* version */
    keepString(o, 4, 0, PLUGIN_VENDOR);                                 /* company */
    keepString(o, 5, 0, name);                                          /* id */
    keepString(o, 6, 0, sizeof(void *) == 8 ? "64bit" : "32bit");       /* platform */
    keepInt(o, 7, 1);                                                   /* category: effect */
    keepInt(o, 9, 1);                                                   /* MIDI inputs */
    keepInt(o, 10, 1);                                                  /* MIDI outputs */
    keepInt(o, 11, 1);                                                  /* audio inputs */
    keepInt(o, 12, 1);                                                  /* audio outputs */
    return 0;
}

API intptr_t Vst2Plugin_construct(const char *path, int *error)
{
    /* What PluginInstance reads by slot: 7 and 8 its audio input and output channels, 10 its
       programs, 14 its parameters, 32 its format (VST3), 36/37 takes and makes MIDI, 44 an effect,
       52/53 MIDI ports in and out, 54/55 audio buses in and out. */
    static const int counts[][2] = {
        { 7, 2 }, { 8, 2 }, { 10, 1 }, { 14, PLUGIN_PARAMS }, { 32, 1 }, { 36, 1 }, { 37, 1 },
        { 44, 1 }, { 52, 1 }, { 53, 1 }, { 54, 1 }, { 55, 1 },
    };
    if (!isPluginFile(path)) {
        if (error)
            *error = 1;
        return 0;
    }
    if (error)
        *error = 0;
    Object *o = newObject(F_PLUGIN, 0);
    char name[256], text[32];
    baseName(path, name, sizeof(name));
    for (int i = 0; i < COUNT(counts); i++)
        keepInt(o, counts[i][0], counts[i][1]);
    keepString(o, 29, 0, path);                                         /* file */
    keepString(o, 30, 0, name);                                         /* id, as the module's */
    keepString(o, 31, 0, "1.0");                                        /* version */
    keepString(o, 64, 0, "Default");                                    /* program 0's name */
    keepString(o, 71, 0, PLUGIN_VENDOR);
    keepString(o, 72, 0, name);                                         /* product */
    for (int i = 0; i < PLUGIN_PARAMS; i++) {
        snprintf(text, sizeof(text), "Parameter %d", i + 1);
        keepString(o, 65, i, text);                                     /* parameter names */
        keepParameter(o, i, PARAM_DEFAULT);
    }
    return (intptr_t)o;
}

/* Plugin calls that do more than keep a value (the slots of PluginInstance in Plugin.cs). */
static int pluginBehaviour(Object *o, int prop, int hasValue, intptr_t value, intptr_t *result)
{
    int index = (int)value;
    switch (prop) {
    case 13: case 45: if (hasValue) keepInt(o, 12, value); return 1;    /* choose the program */
    case 15: *result = value; return 1;                                 /* parameter id: its index */
    case 17:                                                            /* set a parameter */
        if (value && ((ParameterValue *)value)->index >= 0 && ((ParameterValue *)value)->index < PLUGIN_PARAMS)
            keepParameter(o, ((ParameterValue *)value)->index, ((ParameterValue *)value)->value);
        return 1;
    case 18: return 1;                                                  /* follows each set: keeps the value set */
    case 19: *result = index >= 0 && index < PLUGIN_PARAMS; return 1;   /* has the parameter */
    case 20: return 1;                                                  /* parameter flags: none */
    case 46: *result = index >= 0 && index < storedPtr(o, 10); return 1;    /* has the program */
    case 47: *result = storedPtr(o, 48) != 0; return 1;                 /* bypassed, as set at 48 */
    case 73: *result = storedPtr(o, 74); return 1;                      /* precision, as set at 74 */
    }
    return 0;
}

/* A parameter's value as text (slot 68). */
static void pluginValueText(Object *o, int index, char *text, size_t cap)
{
    snprintf(text, cap, "%.2f", parameterValue(o, index));
}

/* The state (slots 23 and 24: the program's and the bank's, one here) and its load (27 and 28). */
static void pluginSaveState(Object *o, void (*cb)(int, const void *))
{
    PluginState state;
    memset(&state, 0, sizeof(state));
    state.program = (int32_t)storedPtr(o, 12);
    state.count = PLUGIN_PARAMS;
    for (int i = 0; i < PLUGIN_PARAMS; i++)
        state.values[i] = parameterValue(o, i);
    cb((int)sizeof(state), &state);
}

static void pluginLoadState(Object *o, int len, const void *buffer)
{
    PluginState state;
    if (len != (int)sizeof(state) || !buffer)
        return;
    memcpy(&state, buffer, sizeof(state));
    keepInt(o, 12, state.program);
    for (int i = 0; i < PLUGIN_PARAMS && i < state.count; i++)
        keepParameter(o, i, state.values[i]);
}

API intptr_t Vst3Plugin_construct(const char *path, const void *classId, int *error) { (void)path; (void)classId; if (error) *error = 1; return 0; }

API BOOL8 Plugin_GetMidiPortInfo(Object *plugin, BOOL32 direction, int index, void (*cb)(ItemName))
{
    if (!plugin || index < 0 || index >= storedPtr(plugin, direction ? 52 : 53) || !cb)
        return 0;
    ItemName info = { direction ? "MIDI In" : "MIDI Out" };
    cb(info);
    return 1;
}

API BOOL8 Plugin_GetAudioPortInfo(Object *plugin, BOOL32 input, int index, void (*cb)(AudioPortInfo))
{
    if (!plugin || index < 0 || index >= storedPtr(plugin, input ? 54 : 55) || !cb)
        return 0;
    AudioPortInfo info = { "Main", 2, 3, 0 };                           /* stereo: left and right */
    cb(info);
    return 1;
}

API void Plugin_GetAllParametersForProgram(Object *plugin, int program, int count, ParameterValue *values)
{
    (void)program;
    for (int i = 0; plugin && values && i < count && i < PLUGIN_PARAMS; i++) {
        values[i].index = i;
        values[i].value = parameterValue(plugin, i);
    }
}

/* The audio ports come as port info (slot 56, the VST3 bus list, reads 0), and no VST2 plugin is
   made here (a .vst3 file reports the VST3 format), so no bus, shell or VST2 info is given. */
API BOOL8 Plugin_GetAudioBusInfo(void *plugin, int portIndex, void *cb) { return 0; }
API BOOL8 Vst2Plugin_GetPluginInfo(void *plugin, void *cb) { return 0; }
API BOOL8 Vst2Plugin_EnumShellPlugins(void *plugin, void *cb) { return 0; }
API int Testing_pluginSaveBankToFailingStream(void *plugin, int failAfter) { return 1; }

/* Reads the machine type of a PE file: 0 unknown, 1 x86, 2 x64, 3 arm64. */
API int GetModulePlatform(const char *path)
{
    FILE *f = path ? fopen(path, "rb") : NULL;
    if (!f)
        return 0;
    unsigned char h[64];
    int platform = 0;
    if (fread(h, 1, 64, f) == 64 && h[0] == 'M' && h[1] == 'Z') {
        long pe = h[60] | (h[61] << 8) | (h[62] << 16) | ((long)h[63] << 24);
        unsigned char sig[6];
        if (fseek(f, pe, SEEK_SET) == 0 && fread(sig, 1, 6, f) == 6 && sig[0] == 'P' && sig[1] == 'E') {
            int machine = sig[4] | (sig[5] << 8);
            platform = machine == 0x14c ? 1 : machine == 0x8664 ? 2 : machine == 0xaa64 ? 3 : 0;
        }
    }
    fclose(f);
    return platform;
}

/* ---------------------------------------------------------------- time, processors, counters */

API uint32_t SystemTimeMS(void)
{
#ifdef _WIN32
    return GetTickCount();
#else
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return (uint32_t)(t.tv_sec * 1000 + t.tv_nsec / 1000000);
#endif
}

API int64_t SystemTimeUS(void)
{
#ifdef _WIN32
    LARGE_INTEGER f, c;
    QueryPerformanceFrequency(&f);
    QueryPerformanceCounter(&c);
    return (int64_t)(c.QuadPart * 1000000.0 / f.QuadPart);
#else
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return (int64_t)t.tv_sec * 1000000 + t.tv_nsec / 1000;
#endif
}

static int processorCount(void)
{
#ifdef _WIN32
    SYSTEM_INFO si;
    GetSystemInfo(&si);
    return (int)si.dwNumberOfProcessors;
#else
    long n = sysconf(_SC_NPROCESSORS_ONLN);
    return n > 0 ? (int)n : 1;
#endif
}

API uint64_t GetProcessorCoreMask(void)
{
    int n = processorCount();
    return n >= 64 ? ~(uint64_t)0 : (((uint64_t)1 << n) - 1);
}

/* The stand-in tells no efficiency cores apart. */
API uint64_t GetProcessorEcoCoreMask(void) { return 0; }

/* No counters are read here: the caller is told they are not available. */
API BOOL8 GetMemoryCounters(void *counters) { return 0; }
API BOOL8 GetCpuTimes(void *times) { return 0; }

/* ---------------------------------------------------------------- crash reporting and testing */

static intptr_t g_crashHandler;
static int g_faultHandlerState;

API void CrashReporting_init(intptr_t handler) { g_crashHandler = handler; }
API void CrashReporting_close(void) { g_crashHandler = 0; }
API void CrashReporting_throwNativeException(void) { abort(); }
API BOOL8 CrashReporting_writeMiniDump(uint32_t processId, void *cb) { return 0; }
API BOOL8 Testing_installFaultHandler(const char *path) { g_faultHandlerState = path ? 1 : 0; return path ? 1 : 0; }
API int Testing_getFaultHandlerState(void) { return g_faultHandlerState; }
API void Testing_nativeAssert(void) { abort(); }
