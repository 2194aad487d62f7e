/* Stand-in for the native spatializer library "astoundsound-rti" that 001_part's AstoundSoundRTIAPIs
 * binds with DllImport. It exports the same functions with the same RTIParameter layout, keeps the
 * instances and the full-3D voice limit, and processes a stereo block by a plain rule, without 3D
 * rendering: a gain from distance (full up to mindistance, silent at 100, squared when
 * enhancedistanceeffect is set) and, for a full-3D voice within the limit, a constant-power pan
 * from the source's position. With filtersmoothing the gains ramp over the block from the last
 * block's. Built into libastoundsound-rti.so by native.targets beside this file. */
#include <math.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef struct {
    float azimuth, elevation, distance, mindistance;
    int32_t cartesian;
    float mincartesiandistance, maxcartesiandistance;
    float positionx, positiony, positionz;
    int32_t full3d, noisefloorreduction, spatialinterpolation, filtersmoothing, enablereverb;
    float reverbcofactor;
    int32_t enhancedistanceeffect;
    float priority;
    int32_t sortfull3dculling;
    int32_t totalsamples; /* frames per channel in pfBuff */
    float *pfBuff;        /* interleaved stereo */
} RTIParameter;

typedef struct {
    intptr_t id;       /* the handle given out; 0 marks a free slot */
    int active;        /* processed since created or last stopped */
    int wants3d;       /* its last block asked for full 3D */
    float priority;    /* smaller comes first for the voice limit */
    int full3d;        /* within the voice limit at the last sort */
    int hasGains;
    float gainL, gainR; /* the last block's gains */
} Instance;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Instance *instances;
static int capacity;
static intptr_t lastId;
static int maxVoices = 10;

static Instance *find(void *handle)
{
    for (int i = 0; handle && i < capacity; i++)
        if (instances[i].id == (intptr_t)handle)
            return &instances[i];
    return NULL;
}

/* Gives full 3D to the maxVoices active voices asking for it with the smallest priority. */
static void sortCulling(void)
{
    for (int i = 0; i < capacity; i++) {
        Instance *a = &instances[i];
        int rank = 0;
        for (int j = 0; j < capacity; j++) {
            Instance *b = &instances[j];
            if (b->id && b->active && b->wants3d &&
                (b->priority < a->priority || (b->priority == a->priority && b->id < a->id)))
                rank++;
        }
        a->full3d = a->id && a->active && a->wants3d && rank < maxVoices;
    }
}

void *AstoundSound_RTI_CreateInstance(void)
{
    pthread_mutex_lock(&lock);
    Instance *slot = NULL;
    for (int i = 0; !slot && i < capacity; i++)
        if (!instances[i].id)
            slot = &instances[i];
    if (!slot) {
        Instance *grown = realloc(instances, (capacity + 16) * sizeof(Instance));
        if (grown) {
            memset(grown + capacity, 0, 16 * sizeof(Instance));
            instances = grown;
            slot = &instances[capacity];
            capacity += 16;
        }
    }
    if (slot) {
        memset(slot, 0, sizeof *slot);
        slot->id = ++lastId;
    }
    pthread_mutex_unlock(&lock);
    return slot ? (void *)slot->id : NULL;
}

int AstoundSound_RTI_DeleteInstance(void *handle)
{
    pthread_mutex_lock(&lock);
    Instance *inst = find(handle);
    if (inst)
        memset(inst, 0, sizeof *inst);
    pthread_mutex_unlock(&lock);
    return inst ? 0 : -1;
}

int AstoundSound_RTI_StopInstance(void *handle)
{
    pthread_mutex_lock(&lock);
    Instance *inst = find(handle);
    if (inst)
        inst->active = inst->hasGains = inst->full3d = 0;
    pthread_mutex_unlock(&lock);
    return inst ? 0 : -1;
}

static void process(Instance *inst, RTIParameter *p, float *buf)
{
    inst->active = 1;
    inst->wants3d = p->full3d != 0;
    inst->priority = p->priority;
    if (p->sortfull3dculling)
        sortCulling();

    float d = fminf(fmaxf(p->distance, 0), 100), m = p->mindistance;
    float g = (d <= m || m >= 100) ? 1 : 1 - (d - m) / (100 - m);
    if (p->enhancedistanceeffect)
        g *= g;
    float l = g, r = g;
    if (inst->full3d) {
        float x = p->positionx, y = p->positiony, z = p->positionz;
        if (!p->cartesian) {
            x = sinf(p->azimuth * (float)M_PI / 180);
            y = cosf(p->azimuth * (float)M_PI / 180);
            z = 0;
        }
        float len = sqrtf(x * x + y * y + z * z);
        float pan = len > 0 ? x / len : 0;
        l = g * sqrtf((1 - pan) / 2);
        r = g * sqrtf((1 + pan) / 2);
    }
    float l0 = l, r0 = r;
    if (p->filtersmoothing && inst->hasGains) {
        l0 = inst->gainL;
        r0 = inst->gainR;
    }
    int n = p->totalsamples;
    for (int i = 0; buf && i < n; i++) {
        float t = (float)(i + 1) / n;
        buf[2 * i] *= l0 + (l - l0) * t;
        buf[2 * i + 1] *= r0 + (r - r0) * t;
    }
    inst->gainL = l;
    inst->gainR = r;
    inst->hasGains = 1;
}

int AstoundSound_RTI_ProcessInPlace(void *handle, RTIParameter parameter)
{
    pthread_mutex_lock(&lock);
    Instance *inst = find(handle);
    if (inst)
        process(inst, &parameter, parameter.pfBuff);
    pthread_mutex_unlock(&lock);
    return inst ? 0 : -1;
}

int AstoundSound_RTI_ProcessOutOfPlace(void *handle, RTIParameter parameter, float *pInBuf, float *pOutBuf)
{
    pthread_mutex_lock(&lock);
    Instance *inst = find(handle);
    if (inst && pInBuf && pOutBuf) {
        memmove(pOutBuf, pInBuf, (size_t)parameter.totalsamples * 2 * sizeof(float));
        process(inst, &parameter, pOutBuf);
    }
    pthread_mutex_unlock(&lock);
    return inst ? 0 : -1;
}

int AstoundSound_RTI_SetMaxFull3DVoiceCount(int count)
{
    if (count < 0)
        return -1;
    pthread_mutex_lock(&lock);
    maxVoices = count;
    sortCulling();
    pthread_mutex_unlock(&lock);
    return 0;
}

void AstoundSound_RTI_SortFull3DCullingList(void)
{
    pthread_mutex_lock(&lock);
    sortCulling();
    pthread_mutex_unlock(&lock);
}
