/*
 * Stand-in for Windows' DDE library (user32 DDEML) and for the DDE quote server behind it.
 * Built as libddeml.so; 002_App's app.config maps DdeNative's user32.dll entries to it (<dllmap>).
 * Only the calls that App.Dde.DdeClient makes are here.
 *
 * The "server" plays the feed file named by the environment variable DDE_FEED (UTF-8 text):
 *   service,NAME              the only service name it answers to (DdeConnect); without this
 *                             line it answers to the name of the instance's first DdeConnect
 *   HH:MM:SS,CODE,ITEM,VALUE  at that time the item ITEM of the stock (topic) CODE takes VALUE
 * Blank lines and lines starting with '#' are skipped. Each client instance plays the feed from
 * its DdeInitialize on: the first line at once, each later one when its time, counted from the
 * first line's time, has passed. A value goes to every conversation on its topic that has an
 * advise loop on its item (XTYP_ADVDATA callback, on the server's thread); an advise start gets
 * the item's latest value at once, and a request gets it as data. DDEML hands advise data to a
 * client through its thread's message loop, so never while that thread is busy in its own work;
 * likewise the stand-in sends only once the client has made no DDE call for QUIET_MS. Values go out as CF_TEXT in
 * code page 932 (Shift_JIS), the ANSI code page of the program's home machines. String handles
 * hold the text as the caller marshals it (UTF-8 under Mono).
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>
#include <iconv.h>

typedef void *(*DdeCallback)(uint32_t type, uint32_t fmt, void *hconv, void *hsz1, void *hsz2,
	void *hdata, void *data1, void *data2);

#define XTYP_ADVSTART 0x1030u
#define XTYP_ADVSTOP 0x8040u
#define XTYP_REQUEST 0x20B0u
#define XTYP_ADVDATA 0x4010u
#define XTYPF_NODATA 0x0004u
#define XTYPF_ACKREQ 0x0008u
#define TIMEOUT_ASYNC 0xFFFFFFFFu
#define CF_TEXT 1u
#define QUIET_MS 500L

struct line { long due_ms; void *topic, *item; char *data; uint32_t size; };
struct data { uint32_t size; char bytes[]; };
struct link { void *item; int pending; struct link *next; };
struct conv { struct inst *inst; void *topic; struct link *links; struct conv *next; };
struct inst {
	uint32_t id; DdeCallback callback; char *service;
	struct line *lines; size_t count, played;
	struct timespec start; long last_call; int stop; pthread_t thread; pthread_cond_t wake;
	struct conv *convs; struct inst *next;
};

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static char **atoms;
static size_t atom_count;
static struct inst *insts;
static uint32_t next_id = 1, next_xact = 1;

/* String handles are atoms: one handle per text, compared without case, as in DDEML. */
static void *atom_add(const char *s)
{
	size_t i;
	for (i = 0; i < atom_count; i++)
		if (strcasecmp(atoms[i], s) == 0)
			return (void *)(i + 1);
	atoms = realloc(atoms, (atom_count + 1) * sizeof *atoms);
	atoms[atom_count++] = strdup(s);
	return (void *)atom_count;
}

static const char *atom_text(void *h)
{
	size_t i = (size_t)h;
	return i >= 1 && i <= atom_count ? atoms[i - 1] : NULL;
}

static struct inst *find_inst(uint32_t id)
{
	struct inst *in;
	for (in = insts; in && in->id != id; in = in->next);
	return in;
}

static struct conv *find_conv(void *h)
{
	struct inst *in;
	struct conv *c;
	for (in = insts; in; in = in->next)
		for (c = in->convs; c; c = c->next)
			if (c == h)
				return c;
	return NULL;
}

static struct link *find_link(struct conv *c, void *item)
{
	struct link *l;
	for (l = c->links; l && l->item != item; l = l->next);
	return l;
}

static long elapsed_ms(struct inst *in)
{
	struct timespec now;
	clock_gettime(CLOCK_MONOTONIC, &now);
	return (now.tv_sec - in->start.tv_sec) * 1000L + (now.tv_nsec - in->start.tv_nsec) / 1000000L;
}

static char *trim(char *s)
{
	char *e;
	while (*s == ' ' || *s == '\t')
		s++;
	for (e = s + strlen(s); e > s && (e[-1] == ' ' || e[-1] == '\t' || e[-1] == '\r' || e[-1] == '\n'); e--);
	*e = '\0';
	return s;
}

/* The value as CF_TEXT: code page 932, NUL-terminated. */
static char *to_cp932(const char *s, uint32_t *size)
{
	size_t inleft = strlen(s), outleft = inleft * 2 + 1;
	char *out = calloc(1, outleft + 1), *in = (char *)s, *p = out;
	iconv_t cd = iconv_open("CP932", "UTF-8");
	if (cd == (iconv_t)-1 || iconv(cd, &in, &inleft, &p, &outleft) == (size_t)-1) {
		strcpy(out, s);
		p = out + strlen(s);
	}
	if (cd != (iconv_t)-1)
		iconv_close(cd);
	*p = '\0';
	*size = (uint32_t)(p - out) + 1;
	return out;
}

static void load_feed(struct inst *in, const char *path)
{
	FILE *f = fopen(path, "r");
	char buf[4096], *s, *f2, *f3, *f4;
	long first = -1;
	int h, m, sec;
	if (!f) {
		fprintf(stderr, "DDE stand-in: cannot read the feed file %s\n", path);
		return;
	}
	while (fgets(buf, sizeof buf, f)) {
		s = trim(buf);
		if (*s == '\0' || *s == '#' || !(f2 = strchr(s, ',')))
			continue;
		*f2++ = '\0';
		if (strcmp(trim(s), "service") == 0) {
			free(in->service);
			in->service = strdup(trim(f2));
			continue;
		}
		if (sscanf(s, "%d:%d:%d", &h, &m, &sec) != 3 || !(f3 = strchr(f2, ',')) || !(f4 = strchr(f3 + 1, ','))) {
			fprintf(stderr, "DDE stand-in: skipped feed line: %s\n", s);
			continue;
		}
		*f3++ = '\0';
		*f4++ = '\0';
		if (first < 0)
			first = h * 3600L + m * 60L + sec;
		in->lines = realloc(in->lines, (in->count + 1) * sizeof *in->lines);
		struct line *l = &in->lines[in->count++];
		l->due_ms = (h * 3600L + m * 60L + sec - first) * 1000L;
		if (l->due_ms < 0)
			l->due_ms = 0;
		l->topic = atom_add(trim(f2));
		l->item = atom_add(trim(f3));
		l->data = to_cp932(trim(f4), &l->size);
	}
	fclose(f);
}

static struct data *new_data(const struct line *l)
{
	struct data *d = malloc(sizeof *d + l->size);
	d->size = l->size;
	memcpy(d->bytes, l->data, l->size);
	return d;
}

/* The latest played value of an item, or NULL. */
static const struct line *latest(struct inst *in, void *topic, void *item, size_t played)
{
	size_t i;
	for (i = played; i > 0; i--)
		if (in->lines[i - 1].topic == topic && in->lines[i - 1].item == item)
			return &in->lines[i - 1];
	return NULL;
}

/* Waits for a wake-up or until ms after the start. */
static void wait_until(struct inst *in, long ms)
{
	struct timespec until;
	until.tv_sec = in->start.tv_sec + ms / 1000;
	until.tv_nsec = in->start.tv_nsec + (ms % 1000) * 1000000L;
	if (until.tv_nsec >= 1000000000L) {
		until.tv_sec++;
		until.tv_nsec -= 1000000000L;
	}
	pthread_cond_timedwait(&in->wake, &lock, &until);
}

/* The client instance of a DDE call is busy. */
static void busy(struct inst *in)
{
	if (in)
		in->last_call = elapsed_ms(in);
}

struct delivery { struct conv *conv; void *topic, *item; const struct line *line; };

/* The quote server's thread: plays the due lines and sends them on the advise loops. */
static void *serve(void *arg)
{
	struct inst *in = arg;
	struct delivery *out = NULL;
	size_t n, cap = 0, i;
	struct conv *c;
	struct link *lk;
	pthread_mutex_lock(&lock);
	while (!in->stop) {
		if (elapsed_ms(in) - in->last_call < QUIET_MS) {
			wait_until(in, in->last_call + QUIET_MS);
			continue;
		}
		n = 0;
		for (; in->played < in->count && in->lines[in->played].due_ms <= elapsed_ms(in); in->played++)
			for (c = in->convs; c; c = c->next)
				if (c->topic == in->lines[in->played].topic && (lk = find_link(c, in->lines[in->played].item))) {
					if (n == cap)
						out = realloc(out, (cap = cap * 2 + 16) * sizeof *out);
					out[n++] = (struct delivery){ c, c->topic, lk->item, &in->lines[in->played] };
					lk->pending = 0;
				}
		for (c = in->convs; c; c = c->next)
			for (lk = c->links; lk; lk = lk->next)
				if (lk->pending) {
					const struct line *l = latest(in, c->topic, lk->item, in->played);
					lk->pending = 0;
					if (!l)
						continue;
					if (n == cap)
						out = realloc(out, (cap = cap * 2 + 16) * sizeof *out);
					out[n++] = (struct delivery){ c, c->topic, lk->item, l };
				}
		if (n > 0) {
			for (i = 0; i < n && !in->stop; i++) {
				if (find_conv(out[i].conv) != out[i].conv || !find_link(out[i].conv, out[i].item))
					continue;
				struct data *d = new_data(out[i].line);
				pthread_mutex_unlock(&lock);
				in->callback(XTYP_ADVDATA, CF_TEXT, out[i].conv, out[i].topic, out[i].item, d, NULL, NULL);
				free(d);
				pthread_mutex_lock(&lock);
			}
			continue;
		}
		if (in->played < in->count) {
			wait_until(in, in->lines[in->played].due_ms);
		} else {
			pthread_cond_wait(&in->wake, &lock);
		}
	}
	pthread_mutex_unlock(&lock);
	free(out);
	return NULL;
}

uint32_t DdeInitialize(uint32_t *pidInst, DdeCallback callback, uint32_t afCmd, uint32_t ulRes)
{
	struct inst *in = calloc(1, sizeof *in);
	pthread_condattr_t attr;
	const char *feed = getenv("DDE_FEED");
	in->callback = callback;
	pthread_condattr_init(&attr);
	pthread_condattr_setclock(&attr, CLOCK_MONOTONIC);
	pthread_cond_init(&in->wake, &attr);
	pthread_mutex_lock(&lock);
	in->id = next_id++;
	if (feed && *feed)
		load_feed(in, feed);
	else
		fprintf(stderr, "DDE stand-in: no quote server (DDE_FEED names no feed file)\n");
	clock_gettime(CLOCK_MONOTONIC, &in->start);
	in->next = insts;
	insts = in;
	*pidInst = in->id;
	pthread_create(&in->thread, NULL, serve, in);
	pthread_mutex_unlock(&lock);
	return 0; /* DMLERR_NO_ERROR */
}

int DdeUninitialize(uint32_t idInst)
{
	struct inst *in, **pp;
	struct conv *c;
	struct link *l;
	size_t i;
	pthread_mutex_lock(&lock);
	for (pp = &insts; *pp && (*pp)->id != idInst; pp = &(*pp)->next);
	if (!(in = *pp)) {
		pthread_mutex_unlock(&lock);
		return 0;
	}
	*pp = in->next;
	in->stop = 1;
	pthread_cond_signal(&in->wake);
	pthread_mutex_unlock(&lock);
	pthread_join(in->thread, NULL);
	while ((c = in->convs)) {
		in->convs = c->next;
		while ((l = c->links)) {
			c->links = l->next;
			free(l);
		}
		free(c);
	}
	for (i = 0; i < in->count; i++)
		free(in->lines[i].data);
	free(in->lines);
	free(in->service);
	pthread_cond_destroy(&in->wake);
	free(in);
	return 1;
}

void *DdeCreateStringHandle(uint32_t idInst, const char *psz, int32_t iCodePage)
{
	void *h = NULL;
	pthread_mutex_lock(&lock);
	if (psz && find_inst(idInst))
		h = atom_add(psz);
	busy(find_inst(idInst));
	pthread_mutex_unlock(&lock);
	return h;
}

int DdeFreeStringHandle(uint32_t idInst, void *hsz)
{
	int ok;
	pthread_mutex_lock(&lock);
	ok = atom_text(hsz) != NULL;
	pthread_mutex_unlock(&lock);
	return ok;
}

uint32_t DdeQueryString(uint32_t idInst, void *hsz, char *psz, uint32_t cchMax, int32_t iCodePage)
{
	const char *s;
	uint32_t len = 0;
	pthread_mutex_lock(&lock);
	if ((s = atom_text(hsz))) {
		len = (uint32_t)strlen(s);
		if (psz) {
			if (cchMax == 0)
				len = 0;
			else if (len > cchMax - 1)
				len = cchMax - 1;
			memcpy(psz, s, len);
			if (cchMax)
				psz[len] = '\0';
		}
	}
	pthread_mutex_unlock(&lock);
	return len;
}

void *DdeConnect(uint32_t idInst, void *hszService, void *hszTopic, void *pCC)
{
	struct inst *in;
	struct conv *c = NULL;
	const char *service, *topic;
	size_t i;
	pthread_mutex_lock(&lock);
	in = find_inst(idInst);
	busy(in);
	service = atom_text(hszService);
	topic = atom_text(hszTopic);
	if (in && !in->service && service)
		in->service = strdup(service);
	if (in && in->service && service && topic && strcasecmp(in->service, service) == 0) {
		for (i = 0; i < in->count && in->lines[i].topic != hszTopic; i++);
		if (i < in->count) {
			c = calloc(1, sizeof *c);
			c->inst = in;
			c->topic = hszTopic;
			c->next = in->convs;
			in->convs = c;
		}
	}
	pthread_mutex_unlock(&lock);
	return c;
}

int DdeDisconnect(void *hConv)
{
	struct conv *c, **pp;
	struct link *l;
	pthread_mutex_lock(&lock);
	if (!(c = find_conv(hConv))) {
		pthread_mutex_unlock(&lock);
		return 0;
	}
	busy(c->inst);
	for (pp = &c->inst->convs; *pp != c; pp = &(*pp)->next);
	*pp = c->next;
	pthread_mutex_unlock(&lock);
	while ((l = c->links)) {
		c->links = l->next;
		free(l);
	}
	free(c);
	return 1;
}

void *DdeClientTransaction(uint8_t *pData, uint32_t cbData, void *hConv, void *hszItem, uint32_t wFmt,
	uint32_t wType, uint32_t dwTimeout, uint32_t *pdwResult)
{
	struct conv *c;
	struct link *l, **pp;
	const struct line *v;
	void *result = NULL;
	pthread_mutex_lock(&lock);
	if ((c = find_conv(hConv)) && atom_text(hszItem) && wFmt == CF_TEXT) {
		busy(c->inst);
		switch (wType & ~(XTYPF_NODATA | XTYPF_ACKREQ)) {
		case XTYP_REQUEST:
			v = NULL;
			for (size_t i = 0; i < c->inst->count; i++)
				if (c->inst->lines[i].due_ms <= elapsed_ms(c->inst) && c->inst->lines[i].topic == c->topic && c->inst->lines[i].item == hszItem)
					v = &c->inst->lines[i];
			result = v ? new_data(v) : NULL;
			break;
		case XTYP_ADVSTART:
			if (!(l = find_link(c, hszItem))) {
				l = calloc(1, sizeof *l);
				l->item = hszItem;
				l->next = c->links;
				c->links = l;
			}
			l->pending = 1;
			pthread_cond_signal(&c->inst->wake);
			result = (void *)1;
			break;
		case XTYP_ADVSTOP:
			for (pp = &c->links; *pp && (*pp)->item != hszItem; pp = &(*pp)->next);
			if ((l = *pp)) {
				*pp = l->next;
				free(l);
			}
			result = (void *)1;
			break;
		}
		if (result && dwTimeout == TIMEOUT_ASYNC && wType != XTYP_REQUEST) {
			if (pdwResult)
				*pdwResult = next_xact;
			result = (void *)(uintptr_t)next_xact++;
		}
	}
	pthread_mutex_unlock(&lock);
	return result;
}

uint32_t DdeGetData(struct data *hData, uint8_t *pDst, uint32_t cbMax, uint32_t cbOff)
{
	uint32_t n;
	if (!hData || cbOff > hData->size)
		return 0;
	if (!pDst)
		return hData->size;
	n = hData->size - cbOff < cbMax ? hData->size - cbOff : cbMax;
	memcpy(pDst, hData->bytes + cbOff, n);
	return n;
}

int DdeFreeDataHandle(struct data *hData)
{
	free(hData);
	return 1;
}
