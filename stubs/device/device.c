/*
 * Stand-in for the handheld terminal's native libraries (coredll, SystemCE, SystemMobile).
 * It is not the device: it keeps the device's state in the Key=Value file named by DEVICE_STATE
 * (default /tmp/device.state), reads it on every call, writes back what a Set call changes, and
 * appends one line per action to the file named by DEVICE_LOG (standard error when unset).
 * The build copies this one library beside each program as libcoredll.so, libCoredll.so,
 * libSystemCE.so and libSystemMobile.so; each log line starts with the name it was loaded under.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define MAX_KEYS 64
#define IOCTL_CIPHER_GET_DEVICE_CODE 0x0101309C
#define ERROR_INVALID_HANDLE 6

static char keys[MAX_KEYS][64], values[MAX_KEYS][128];
static int count;

static const char *state_path(void)
{
	const char *p = getenv("DEVICE_STATE");
	return p && *p ? p : "/tmp/device.state";
}

static void load(void)
{
	char line[256];
	FILE *f = fopen(state_path(), "r");
	count = 0;
	if (!f)
		return;
	while (count < MAX_KEYS && fgets(line, sizeof line, f)) {
		char *eq = strchr(line, '=');
		if (!eq)
			continue;
		*eq = 0;
		line[strcspn(line, "\r\n")] = 0;
		eq[1 + strcspn(eq + 1, "\r\n")] = 0;
		snprintf(keys[count], sizeof keys[0], "%s", line);
		snprintf(values[count], sizeof values[0], "%s", eq + 1);
		count++;
	}
	fclose(f);
}

static const char *get(const char *key, const char *def)
{
	int i;
	load();
	for (i = 0; i < count; i++)
		if (!strcmp(keys[i], key))
			return values[i];
	return def;
}

static int get_int(const char *key, int def)
{
	char d[16];
	snprintf(d, sizeof d, "%d", def);
	return atoi(get(key, d));
}

static void set(const char *key, const char *value)
{
	int i;
	FILE *f;
	load();
	for (i = 0; i < count && strcmp(keys[i], key); i++)
		;
	if (i == count && count < MAX_KEYS)
		snprintf(keys[count++], sizeof keys[0], "%s", key);
	snprintf(values[i], sizeof values[0], "%s", value);
	f = fopen(state_path(), "w");
	if (!f)
		return;
	for (i = 0; i < count; i++)
		fprintf(f, "%s=%s\n", keys[i], values[i]);
	fclose(f);
}

static void set_int(const char *key, int value)
{
	char v[16];
	snprintf(v, sizeof v, "%d", value);
	set(key, v);
}

/* The library's own name, from the file it was loaded from: libSystemCE.so gives SystemCE. */
static const char *lib_name(void)
{
	static char name[64];
	Dl_info info;
	const char *base;
	if (!dladdr((void *)lib_name, &info) || !info.dli_fname)
		return "device";
	base = strrchr(info.dli_fname, '/');
	base = base ? base + 1 : info.dli_fname;
	if (!strncmp(base, "lib", 3))
		base += 3;
	snprintf(name, sizeof name, "%.*s", (int)strcspn(base, "."), base);
	return name;
}

static void logf_(const char *fmt, ...)
{
	va_list ap;
	const char *p = getenv("DEVICE_LOG");
	FILE *f = p && *p ? fopen(p, "a") : stderr;
	if (!f)
		return;
	fprintf(f, "%s ", lib_name());
	va_start(ap, fmt);
	vfprintf(f, fmt, ap);
	va_end(ap);
	fputc('\n', f);
	if (f != stderr)
		fclose(f);
}

/* Handles given out by CreateProcess and CreateEvent; an event handle keeps its name. */
static char handles[256][64];
static int used[256];

static void *new_handle(const char *name)
{
	int i;
	for (i = 1; i < 256 && used[i]; i++)
		;
	if (i == 256)
		return NULL;
	used[i] = 1;
	snprintf(handles[i], sizeof handles[0], "%s", name ? name : "");
	return (void *)(intptr_t)(0x100 + i);
}

static int handle_index(void *h)
{
	intptr_t i = (intptr_t)h - 0x100;
	return i > 0 && i < 256 && used[i] ? (int)i : 0;
}

/* ---- coredll ---- */

uint32_t KernelIoControl(uint32_t code, void *in, uint32_t in_size, uint8_t *out, uint32_t out_size,
	uint32_t *returned)
{
	const char *dev = get("DeviceCode", "CIPHER6160");
	uint32_t n = 0, i;
	if (code != IOCTL_CIPHER_GET_DEVICE_CODE) {
		logf_("KernelIoControl 0x%08X -> 0", code);
		return 0;
	}
	for (i = 0; i <= strlen(dev) && n + 2 <= out_size; i++, n += 2) {
		out[n] = (uint8_t)dev[i];
		out[n + 1] = 0;
	}
	if (returned)
		*returned = n;
	logf_("KernelIoControl 0x%08X %s (%u bytes)", code, dev, n);
	return 1;
}

struct SYSTEM_POWER_STATUS_EX2 {
	uint8_t ACLineStatus, BatteryFlag, BatteryLifePercent, Reserved1;
	uint32_t BatteryLifeTime, BatteryFullLifeTime;
	uint8_t Reserved2, BackupBatteryFlag, BackupBatteryLifePercent, Reserved3;
	uint32_t BackupBatteryLifeTime, BackupBatteryFullLifeTime, BatteryVoltage, BatteryCurrent,
		BatteryAverageCurrent, BatteryAverageInterval, BatterymAHourConsumed, BatteryTemperature,
		BackupBatteryVoltage;
	uint8_t BatteryChemistry;
};

uint32_t GetSystemPowerStatusEx2(struct SYSTEM_POWER_STATUS_EX2 *s, uint32_t len, int update)
{
	struct SYSTEM_POWER_STATUS_EX2 v;
	memset(&v, 0, sizeof v);
	v.ACLineStatus = (uint8_t)get_int("ACLineStatus", 0);
	v.BatteryLifePercent = (uint8_t)get_int("BatteryLifePercent", 75);
	v.BackupBatteryFlag = (uint8_t)get_int("BackupBatteryFlag", 1);
	memcpy(s, &v, len < sizeof v ? len : sizeof v);
	logf_("GetSystemPowerStatusEx2 AC=%d Battery=%d%% Backup=%d", v.ACLineStatus,
		v.BatteryLifePercent, v.BackupBatteryFlag);
	return len;
}

struct PROCESS_INFORMATION {
	void *hProcess, *hThread;
	int32_t dwProcessId, dwThreadId;
};

int CreateProcess(const char *image, const char *cmd, void *a, void *b, int inherit, int flags,
	void *env, void *dir, void *si, struct PROCESS_INFORMATION *pi)
{
	pi->hProcess = new_handle("process");
	pi->hThread = new_handle("thread");
	logf_("CreateProcess %s %s", image ? image : "", cmd ? cmd : "");
	return 1;
}

int CloseHandle(void *h)
{
	int i = handle_index(h);
	if (!i) {
		errno = ERROR_INVALID_HANDLE;
		return 0;
	}
	used[i] = 0;
	logf_("CloseHandle %s", handles[i]);
	return 1;
}

/* No process runs on the stand-in, so a process handle is signalled at once. */
uint32_t WaitForSingleObject(void *h, uint32_t ms)
{
	int i = handle_index(h);
	logf_("WaitForSingleObject %s", i ? handles[i] : "?");
	return i ? 0 : 0xFFFFFFFF;
}

void *CreateEvent(void *attributes, int manual, int initial, const char *name)
{
	logf_("CreateEvent %s", name ? name : "");
	return new_handle(name);
}

int EventModify(void *h, uint32_t flag)
{
	int i = handle_index(h);
	logf_("EventModify %s %u", i ? handles[i] : "?", flag);
	return 1;
}

void *FindWindow(const char *cls, const char *title)
{
	logf_("FindWindow %s", title ? title : "");
	return NULL;
}

struct SYSTEMTIME {
	uint16_t wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
};

uint32_t SetLocalTime(const struct SYSTEMTIME *t)
{
	char v[40];
	snprintf(v, sizeof v, "%04u-%02u-%02u %02u:%02u:%02u", t->wYear, t->wMonth, t->wDay, t->wHour,
		t->wMinute, t->wSecond);
	set("LocalTime", v);
	logf_("SetLocalTime %s", v);
	return 1;
}

/* ---- SystemCE / SystemMobile ---- */

/* A power switch in the state: <name>Power is on/off, <name>Result the call's answer, ok the
 * answer that means success (the heater's 1, the radio's 0). */
static int get_power(const char *name, int ok, uint8_t *on)
{
	char power[32], result[32];
	int r;
	snprintf(power, sizeof power, "%sPower", name);
	snprintf(result, sizeof result, "%sResult", name);
	r = get_int(result, ok);
	*on = (uint8_t)get_int(power, 0);
	logf_("Get%s %d -> %d", power, *on, r);
	return r;
}

static int set_power(const char *name, int ok, int on)
{
	char power[32], result[32];
	int r;
	snprintf(power, sizeof power, "%sPower", name);
	snprintf(result, sizeof result, "%sResult", name);
	r = get_int(result, ok);
	if (r == ok)
		set_int(power, on);
	logf_("Set%s %d -> %d", power, on, r);
	return r;
}

int GetHeaterPower(uint8_t *on)
{
	return get_power("Heater", 1, on);
}

int SetHeaterPower(uint8_t on)
{
	return set_power("Heater", 1, on);
}

int GetWWANPower(uint8_t *on)
{
	return get_power("WWAN", 0, on);
}

int SetWWANPower(int on)
{
	return set_power("WWAN", 0, on);
}

static const struct { const char *key, *def; int size; } sysinfo[] = {
	{ "DevDesc", "CIPHER6160", 16 }, { "DevCFG", "00000000", 16 }, { "SerialNum", "SN0000000001", 16 },
	{ "SerialNumReadOnly", "SN0000000001", 16 }, { "SerialNumPCBA", "PCBA00000001", 16 },
	{ "Manufactory", "MFR01", 32 }, { "ManuDate", "2013-01-01", 16 }, { "OsVer", "7.00", 32 },
	{ "BootloaderVer", "1.00", 32 }, { "MicroPVer", "1.00", 32 }, { "BTAddress", "", 32 },
	{ "WiFiAddress", "", 32 }, { "IMEI", "000000000000000", 32 },
};

int GetSysInfo(uint8_t *info)
{
	size_t i, off = 0;
	for (i = 0; i < sizeof sysinfo / sizeof sysinfo[0]; i++) {
		memset(info + off, 0, sysinfo[i].size);
		strncpy((char *)info + off, get(sysinfo[i].key, sysinfo[i].def), sysinfo[i].size);
		off += sysinfo[i].size;
	}
	logf_("GetSysInfo DevCFG=%s", get("DevCFG", sysinfo[1].def));
	return 0;
}

static uint8_t bcd(int v)
{
	return (uint8_t)(((v / 10) << 4) | (v % 10));
}

int GetRtcDate(uint8_t *date)
{
	time_t now = time(NULL);
	struct tm t;
	localtime_r(&now, &t);
	memset(date, 0, 10);
	date[0] = bcd(t.tm_year + 1900 - 2000);
	date[1] = bcd(t.tm_mon + 1);
	date[4] = bcd(t.tm_mday);
	date[5] = bcd(t.tm_hour);
	date[8] = bcd(t.tm_min);
	date[9] = bcd(t.tm_sec);
	logf_("GetRtcDate %02X-%02X-%02X %02X:%02X:%02X", date[0], date[1], date[4], date[5], date[8],
		date[9]);
	return 0;
}
