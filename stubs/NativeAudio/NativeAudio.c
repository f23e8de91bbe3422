/* Stand-in of the app's native audio library (libNativeAudio): the device's audio output.
 * The PCM written to the active player (16-bit stereo) is played in real time into a WAV file,
 * $ANDROID_DATA/speaker.wav, the speaker: a player thread moves as many bytes from the queue to
 * the file as the sampling rate allows for the time that passed while playing, and keeps the
 * file's header valid after each write. An existing speaker file is appended to. Position,
 * duration and enqueued bytes follow what was written and played since the last stop or flush;
 * the event callback hears when the position reaches the end marker. The effects keep and return
 * their settings (a plain five-band equaliser with its presets, bass boost, virtualizer); they
 * change no sample. Functions are the ones the app's DllImports name; a C# bool is an int here. */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef void (*event_callback) (int type);

#define EVENT_HEAD_AT_MARKER 2
#define QUEUE_SECONDS_DIVISOR 2 /* the queue holds half a second */
#define TICK_USEC 10000

enum state { STOPPED, PAUSED, PLAYING };

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t changed = PTHREAD_COND_INITIALIZER;
static pthread_t player_thread;
static int thread_running;
static uint32_t next_descriptor;
static uint32_t active;
static uint32_t rate = 44100;
static enum state state = STOPPED;
static unsigned char *queue;
static size_t queue_cap, queue_head, queue_len;
static uint64_t written, played;
static uint32_t position_offset_ms;
static uint32_t marker_ms;
static int marker_pending;
static float volume = 1.0f;
static unsigned generation;
static event_callback callback;
static FILE *speaker;
static uint32_t speaker_bytes;
static struct timespec last_tick;

static uint32_t bytes_per_sec (void) { return rate * 4; }

static uint32_t to_ms (uint64_t bytes) { return (uint32_t) (bytes * 1000 / bytes_per_sec ()); }

static void put32 (unsigned char *p, uint32_t v) { p[0] = v; p[1] = v >> 8; p[2] = v >> 16; p[3] = v >> 24; }

static void write_header (void)
{
	unsigned char h[44];
	memcpy (h, "RIFF", 4); put32 (h + 4, 36 + speaker_bytes); memcpy (h + 8, "WAVEfmt ", 8);
	put32 (h + 16, 16); h[20] = 1; h[21] = 0; h[22] = 2; h[23] = 0; put32 (h + 24, rate);
	put32 (h + 28, bytes_per_sec ()); h[32] = 4; h[33] = 0; h[34] = 16; h[35] = 0;
	memcpy (h + 36, "data", 4); put32 (h + 40, speaker_bytes);
	fseek (speaker, 0, SEEK_SET);
	fwrite (h, 1, 44, speaker);
}

/* Opens the speaker at the first sound: an existing file with a header is appended to. */
static int open_speaker (void)
{
	char path[4096];
	const char *data = getenv ("ANDROID_DATA");
	if (speaker)
		return 1;
	snprintf (path, sizeof path, "%s/speaker.wav", data && *data ? data : ".");
	speaker = fopen (path, "r+b");
	if (speaker) {
		fseek (speaker, 0, SEEK_END);
		long size = ftell (speaker);
		speaker_bytes = size > 44 ? (uint32_t) (size - 44) & ~3u : 0;
	} else {
		speaker = fopen (path, "w+b");
		speaker_bytes = 0;
	}
	if (!speaker)
		return 0;
	write_header ();
	return 1;
}

static void play_to_speaker (size_t n)
{
	unsigned char buf[8192];
	while (n > 0) {
		size_t chunk = n < sizeof buf ? n : sizeof buf;
		size_t first = queue_cap - queue_head < chunk ? queue_cap - queue_head : chunk;
		memcpy (buf, queue + queue_head, first);
		memcpy (buf + first, queue, chunk - first);
		queue_head = (queue_head + chunk) % queue_cap;
		queue_len -= chunk;
		played += chunk;
		n -= chunk;
		if (volume != 1.0f) {
			int16_t *s = (int16_t *) buf;
			for (size_t i = 0; i < chunk / 2; i++)
				s[i] = (int16_t) (s[i] * volume);
		}
		if (open_speaker ()) {
			fseek (speaker, 44 + (long) speaker_bytes, SEEK_SET);
			fwrite (buf, 1, chunk, speaker);
			speaker_bytes += chunk;
		}
	}
	if (speaker) {
		write_header ();
		fflush (speaker);
	}
}

static void *raise_event (void *arg)
{
	event_callback cb = (event_callback) arg;
	cb (EVENT_HEAD_AT_MARKER);
	return NULL;
}

static uint32_t position_ms (void) { return position_offset_ms + to_ms (played); }

static void *player_loop (void *arg)
{
	(void) arg;
	pthread_mutex_lock (&lock);
	while (thread_running) {
		struct timespec now;
		clock_gettime (CLOCK_MONOTONIC, &now);
		if (state == PLAYING && queue_len > 0) {
			uint64_t usec = (now.tv_sec - last_tick.tv_sec) * 1000000ull + (now.tv_nsec - last_tick.tv_nsec) / 1000;
			size_t due = (size_t) (usec * bytes_per_sec () / 1000000) & ~(size_t) 3;
			if (due > queue_len)
				due = queue_len;
			if (due > 0) {
				play_to_speaker (due);
				last_tick = now;
				pthread_cond_broadcast (&changed);
			}
		} else {
			last_tick = now;
		}
		if (state == PLAYING && marker_pending && position_ms () >= marker_ms && callback) {
			pthread_t t;
			marker_pending = 0;
			if (pthread_create (&t, NULL, raise_event, (void *) callback) == 0)
				pthread_detach (t);
		}
		pthread_mutex_unlock (&lock);
		struct timespec tick = { 0, TICK_USEC * 1000 };
		nanosleep (&tick, NULL);
		pthread_mutex_lock (&lock);
	}
	pthread_mutex_unlock (&lock);
	return NULL;
}

static void clear_queue (void)
{
	queue_head = queue_len = 0;
	written = played = 0;
	position_offset_ms = 0;
	generation++;
	pthread_cond_broadcast (&changed);
}

uint32_t createPcmAudioPlayer (uint32_t samplingRateHz, uint32_t bufferSizeFrames, int withEffects)
{
	(void) withEffects;
	if (samplingRateHz == 0 || bufferSizeFrames == 0)
		return 0;
	pthread_mutex_lock (&lock);
	rate = samplingRateHz;
	free (queue);
	queue_cap = (rate * 4 / QUEUE_SECONDS_DIVISOR) & ~(size_t) 3;
	if (queue_cap < bufferSizeFrames * 4)
		queue_cap = bufferSizeFrames * 4;
	queue = malloc (queue_cap);
	state = STOPPED;
	clear_queue ();
	if (!thread_running) {
		thread_running = 1;
		clock_gettime (CLOCK_MONOTONIC, &last_tick);
		pthread_create (&player_thread, NULL, player_loop, NULL);
	}
	uint32_t descriptor = ++next_descriptor;
	pthread_mutex_unlock (&lock);
	return descriptor;
}

int setActiveAudioPlayer (uint32_t audioPlayerDescriptor)
{
	pthread_mutex_lock (&lock);
	int ok = audioPlayerDescriptor != 0 && audioPlayerDescriptor == next_descriptor && queue != NULL;
	if (ok)
		active = audioPlayerDescriptor;
	pthread_mutex_unlock (&lock);
	return ok;
}

void releasePcmAudioPlayer (void)
{
	pthread_mutex_lock (&lock);
	int was_running = thread_running;
	thread_running = 0;
	state = STOPPED;
	clear_queue ();
	active = 0;
	pthread_mutex_unlock (&lock);
	if (was_running)
		pthread_join (player_thread, NULL);
	pthread_mutex_lock (&lock);
	free (queue);
	queue = NULL;
	queue_cap = 0;
	if (speaker) {
		fclose (speaker);
		speaker = NULL;
	}
	pthread_mutex_unlock (&lock);
}

void setEventCallback (event_callback cb)
{
	pthread_mutex_lock (&lock);
	callback = cb;
	pthread_mutex_unlock (&lock);
}

void playAudio (void)
{
	pthread_mutex_lock (&lock);
	if (active && state != PLAYING) {
		state = PLAYING;
		clock_gettime (CLOCK_MONOTONIC, &last_tick);
	}
	pthread_mutex_unlock (&lock);
}

void pauseAudio (void)
{
	pthread_mutex_lock (&lock);
	if (state == PLAYING)
		state = PAUSED;
	pthread_mutex_unlock (&lock);
}

void stopAudio (void)
{
	pthread_mutex_lock (&lock);
	state = STOPPED;
	marker_pending = 0;
	clear_queue ();
	pthread_mutex_unlock (&lock);
}

/* Blocks while the queue is full, as a device's buffer queue does; a stop or flush meanwhile
 * drops the rest of the buffer. Returns the bytes taken. */
uint32_t writePcmBuffer (const unsigned char *data, uint32_t offset, uint32_t size)
{
	uint32_t taken = 0;
	pthread_mutex_lock (&lock);
	unsigned gen = generation;
	while (active && taken < size && gen == generation) {
		size_t room = queue_cap - queue_len;
		if (room == 0) {
			pthread_cond_wait (&changed, &lock);
			continue;
		}
		size_t n = size - taken < room ? size - taken : room;
		for (size_t i = 0; i < n; i++)
			queue[(queue_head + queue_len + i) % queue_cap] = data[offset + taken + i];
		queue_len += n;
		written += n;
		taken += n;
	}
	pthread_mutex_unlock (&lock);
	return taken;
}

void flushPcmBuffer (void)
{
	pthread_mutex_lock (&lock);
	clear_queue ();
	pthread_mutex_unlock (&lock);
}

/* The msec of sound written since the last stop or flush. */
uint32_t getAudioDuration (void)
{
	pthread_mutex_lock (&lock);
	uint32_t ms = position_offset_ms + to_ms (written);
	pthread_mutex_unlock (&lock);
	return ms;
}

/* The msec of sound played since the last stop or flush. */
uint32_t getAudioPosition (void)
{
	pthread_mutex_lock (&lock);
	uint32_t ms = position_ms ();
	pthread_mutex_unlock (&lock);
	return ms;
}

uint32_t getEnqueuedBytes (void)
{
	pthread_mutex_lock (&lock);
	uint32_t n = (uint32_t) queue_len;
	pthread_mutex_unlock (&lock);
	return n;
}

void setAudioPosition (uint32_t pos)
{
	pthread_mutex_lock (&lock);
	position_offset_ms = pos - to_ms (played);
	pthread_mutex_unlock (&lock);
}

void setAudioVolume (float level)
{
	pthread_mutex_lock (&lock);
	volume = level < 0 ? 0 : level > 1 ? 1 : level;
	pthread_mutex_unlock (&lock);
}

void setEndMarker (uint32_t pos)
{
	pthread_mutex_lock (&lock);
	marker_ms = pos;
	marker_pending = 1;
	pthread_mutex_unlock (&lock);
}

/* Effects: ids are 1-based indexes into a table. */
#define MAX_EFFECTS 64
#define BANDS 5
#define PRESETS 10
enum fx_type { FX_BASS = 0, FX_VIRT = 1, FX_EQLZ = 2, FX_PRESET_REVERB = 3, FX_ENV_REVERB = 4, FX_VISUALIZER = 5 };

static const uint32_t center_freq[BANDS] = { 60000, 230000, 910000, 3600000, 14000000 };
static const uint32_t band_top[BANDS] = { 120000, 460000, 1800000, 7000000, 20000000 };
static const char *preset_name[PRESETS] = { "Normal", "Classical", "Dance", "Flat", "Folk", "Heavy Metal", "Hip Hop", "Jazz", "Pop", "Rock" };
static const int16_t preset_level[PRESETS][BANDS] = {
	{ 300, 0, 0, 0, 300 }, { 500, 300, -200, 400, 400 }, { 600, 0, 200, 400, 100 }, { 0, 0, 0, 0, 0 },
	{ 300, 0, 0, 200, -100 }, { 400, 100, 900, 300, 0 }, { 500, 300, 0, 100, 300 }, { 400, 200, -200, 200, 500 },
	{ -100, 200, 500, 100, -200 }, { 500, 300, -100, 300, 500 }
};
#define MIN_LEVEL (-1500)
#define MAX_LEVEL 1500

struct effect {
	int used;
	uint32_t type;
	int enabled;
	uint16_t strength;
	uint16_t preset;
	int16_t level[BANDS];
};

static struct effect effects[MAX_EFFECTS];

static struct effect *fx (uint32_t id, uint32_t type)
{
	if (id == 0 || id > MAX_EFFECTS || !effects[id - 1].used || effects[id - 1].type != type)
		return NULL;
	return &effects[id - 1];
}

uint32_t createAudioEffect (uint32_t type)
{
	if (type > FX_VISUALIZER)
		return 0;
	pthread_mutex_lock (&lock);
	uint32_t id = 0;
	for (uint32_t i = 0; i < MAX_EFFECTS && !id; i++) {
		if (!effects[i].used) {
			memset (&effects[i], 0, sizeof effects[i]);
			effects[i].used = 1;
			effects[i].type = type;
			effects[i].preset = 3; /* Flat */
			id = i + 1;
		}
	}
	pthread_mutex_unlock (&lock);
	return id;
}

int isAudioEffectEnabled (uint32_t id)
{
	return id > 0 && id <= MAX_EFFECTS && effects[id - 1].used && effects[id - 1].enabled;
}

void enableAudioEffect (uint32_t id, int enabled)
{
	if (id > 0 && id <= MAX_EFFECTS && effects[id - 1].used)
		effects[id - 1].enabled = enabled != 0;
}

static uint16_t clamp_strength (uint16_t s) { return s > 1000 ? 1000 : s; }

void fxBassSetStrength (uint32_t id, uint16_t strength) { struct effect *e = fx (id, FX_BASS); if (e) e->strength = clamp_strength (strength); }
uint16_t fxBassGetRoundedStrength (uint32_t id) { struct effect *e = fx (id, FX_BASS); return e ? e->strength : 0; }
int fxBassIsStrengthSupported (uint32_t id) { return fx (id, FX_BASS) != NULL; }
void fxVirtSetStrength (uint32_t id, uint16_t strength) { struct effect *e = fx (id, FX_VIRT); if (e) e->strength = clamp_strength (strength); }
uint16_t fxVirtGetRoundedStrength (uint32_t id) { struct effect *e = fx (id, FX_VIRT); return e ? e->strength : 0; }
int fxVirtIsStrengthSupported (uint32_t id) { return fx (id, FX_VIRT) != NULL; }

uint16_t fxEqlzGetNumBands (uint32_t id) { return fx (id, FX_EQLZ) ? BANDS : 0; }
int16_t fxEqlzGetMinBandLevel (uint32_t id) { (void) id; return MIN_LEVEL; }
int16_t fxEqlzGetMaxBandLevel (uint32_t id) { (void) id; return MAX_LEVEL; }

int fxEqlzSetBandLevel (uint32_t id, uint16_t band, int16_t level)
{
	struct effect *e = fx (id, FX_EQLZ);
	if (!e || band >= BANDS || level < MIN_LEVEL || level > MAX_LEVEL)
		return 0;
	e->level[band] = level;
	return 1;
}

int16_t fxEqlzGetBandLevel (uint32_t id, uint16_t band)
{
	struct effect *e = fx (id, FX_EQLZ);
	return e && band < BANDS ? e->level[band] : 0;
}

uint32_t fxEqlzGetMinBandFreq (uint32_t id, uint16_t band) { (void) id; return band < BANDS ? (band == 0 ? 30000 : band_top[band - 1] + 1) : 0; }
uint32_t fxEqlzGetMaxBandFreq (uint32_t id, uint16_t band) { (void) id; return band < BANDS ? band_top[band] : 0; }
uint32_t fxEqlzGetCenterBandFreq (uint32_t id, uint16_t band) { (void) id; return band < BANDS ? center_freq[band] : 0; }
uint16_t fxEqlzGetNumPresets (uint32_t id) { return fx (id, FX_EQLZ) ? PRESETS : 0; }

int fxEqlzUsePreset (uint32_t id, uint16_t preset)
{
	struct effect *e = fx (id, FX_EQLZ);
	if (!e || preset >= PRESETS)
		return 0;
	e->preset = preset;
	memcpy (e->level, preset_level[preset], sizeof e->level);
	return 1;
}

uint16_t fxEqlzGetCurrPreset (uint32_t id) { struct effect *e = fx (id, FX_EQLZ); return e ? e->preset : 0; }

int fxEqlzGetPresetName (uint32_t id, uint16_t preset, char *name, uint16_t namelen)
{
	if (!fx (id, FX_EQLZ) || preset >= PRESETS || namelen == 0)
		return 0;
	snprintf (name, namelen, "%s", preset_name[preset]);
	return 1;
}
