/*
 * STAND-IN for HTBLLIB.dll, the vendor's Windows library that talks to an AT32 bootloader over a
 * serial port or USB DFU. It is not that library: it simulates AT32 chips in memory so that ElroNex
 * runs and is tested under Mono on Linux (Mono loads this as libHTBLLIB.so for "HTBLLIB.dll").
 * Only the functions the project calls are here; failures return ATBLLIB's own result codes.
 *
 * HTBLLIB_PORTS="1:AT32F403A,3:AT32F435,4:-" means COM1 with an AT32F403A, COM3 with an AT32F435,
 * COM4 with no chip. A chip token picks the first row of the table below whose name starts with it.
 * Unset: "1:AT32F403A". The value is re-read by TARGET_SetComIntType, SetCOMSettings and
 * ATBL_GetATDeviceList whenever it has changed; the chips are then rebuilt, erased.
 * Every port with a chip is also a USB DFU device (in the same order), VID 0x2E3C, PID 0xDF11.
 *
 * Each chip: flash (erased to 0xFF) at 0x08000000; flash size register (16 bit, KB) at 0x1FFFF7E0;
 * 12-byte UID at 0x1FFFF7E8; user system data (USD) at its series' address. USD[0] is FAP: anything
 * but 0xA5 protects the flash from reads, erases and writes; unprotecting erases the flash.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define FLASH_BASE 0x08000000u
#define SYS_ADDR 0x1FFFF7E0u
#define SYS_LEN 20
#define MAX_PORTS 64
#define NAME_SLOT 255
#define NAME_INFO 9801

enum
{
    SUCCESS = 0x00, CANT_OPEN_COM = 0x03, CANT_OPEN_DFU = 0x53, CANT_INIT_BL = 0x11,
    CMD_NOT_ALLOWED = 0x13, CMD_FAIL = 0x14,
    ERROR_PROG = 0xA6, ERROR_VERIFY = 0xA7, ERROR_ADDRESS = 0xA8
};

typedef struct
{
    const char *name;
    uint32_t pid, flash_kb, usd_addr;
    int usd_len;
} series_t;

static const series_t g_series[] = {
    {"AT32F403ZGT6", 0x70010240, 1024, 0x1FFFF800, 48},
    {"AT32F403CBT6", 0x70010241, 128, 0x1FFFF800, 48},
    {"AT32F413RCT7", 0x70020240, 256, 0x1FFFF800, 48},
    {"AT32F413C8T7", 0x70020241, 64, 0x1FFFF800, 48},
    {"AT32F415RCT7", 0x70030240, 256, 0x1FFFF800, 48},
    {"AT32WB415CCU7-7", 0x70040240, 256, 0x1FFFF800, 48},
    {"AT32F407VGT7", 0x70050240, 1024, 0x1FFFF800, 512},
    {"AT32F403AVGT7", 0x70060240, 1024, 0x1FFFF800, 512},
    {"AT32F421C8T7", 0x70070240, 64, 0x1FFFF800, 48},
    {"AT32F435ZMT7", 0x70080240, 4032, 0x1FFFC000, 512},
    {"AT32F435CCT7", 0x70080241, 256, 0x1FFFC000, 512},
    {"AT32F437ZMT7", 0x70090240, 4032, 0x1FFFC000, 512},
    {"AT32F425R8T7", 0x700A0240, 64, 0x1FFFF800, 48},
    {"AT32L021C8T7", 0x700B0240, 64, 0x1FFFF800, 48},
    {"AT32F423VCT7", 0x700C0240, 256, 0x1FFFF800, 512},
    {"AT32F405RCT7", 0x700D0240, 256, 0x1FFFF800, 512},
};

typedef struct
{
    int num;
    const series_t *s; /* NULL: no chip answers on this port */
    uint8_t *flash, usd[512], sys[SYS_LEN];
    void *com_owner, *dfu_owner;
} port_t;

typedef struct
{
    int type, num, bits, parity, open, init;
    uint8_t rts, dtr;
    port_t *p;
} hnd_t;

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static port_t g_ports[MAX_PORTS];
static int g_nports, g_type, g_loaded;
static char g_env[1024];

static void load(void)
{
    const char *e = getenv("HTBLLIB_PORTS");
    char buf[1024], *tok;
    int i, j;
    pthread_mutex_lock(&g_lock);
    if (!e)
        e = "1:AT32F403A";
    if (!g_loaded || strcmp(e, g_env) != 0)
    {
        for (i = 0; i < g_nports; i++)
            free(g_ports[i].flash);
        memset(g_ports, 0, sizeof g_ports);
        g_nports = 0;
        g_loaded = 1;
        snprintf(g_env, sizeof g_env, "%s", e);
        snprintf(buf, sizeof buf, "%s", e);
        for (tok = strtok(buf, ","); tok && g_nports < MAX_PORTS; tok = strtok(NULL, ","))
        {
            port_t *p = &g_ports[g_nports++];
            char *chip = strchr(tok, ':');
            p->num = atoi(tok);
            for (i = 0; chip && i < (int)(sizeof g_series / sizeof g_series[0]); i++)
            {
                if (strncmp(g_series[i].name, chip + 1, strlen(chip + 1)) == 0)
                {
                    p->s = &g_series[i];
                    break;
                }
            }
            if (!p->s)
                continue;
            p->flash = malloc(p->s->flash_kb * 1024);
            memset(p->flash, 0xFF, p->s->flash_kb * 1024);
            for (j = 0; j < p->s->usd_len; j += 2)
            {
                p->usd[j] = 0xFF;
                p->usd[j + 1] = 0x00;
            }
            p->usd[0] = 0xA5;
            p->usd[1] = 0x5A;
            p->sys[0] = (uint8_t)p->s->flash_kb;
            p->sys[1] = (uint8_t)(p->s->flash_kb >> 8);
            for (j = 0; j < 12; j++)
                p->sys[8 + j] = (uint8_t)(p->num * 16 + j);
        }
    }
    pthread_mutex_unlock(&g_lock);
}

/* The chip behind a handle after a handshake, or NULL. */
static port_t *chip(hnd_t *h)
{
    return (h && h->open && h->init) ? h->p : NULL;
}

/* The bytes at [a, a+n): flash, or with bAny also the system area and the USD. *prot: flash is
   access-protected. */
static uint8_t *mem(port_t *p, uint32_t a, uint32_t n, int bAny, int *prot)
{
    *prot = 0;
    if (a >= FLASH_BASE && a + n <= FLASH_BASE + p->s->flash_kb * 1024)
    {
        *prot = p->usd[0] != 0xA5;
        return p->flash + (a - FLASH_BASE);
    }
    if (bAny && a >= SYS_ADDR && a + n <= SYS_ADDR + SYS_LEN)
        return p->sys + (a - SYS_ADDR);
    if (bAny && a >= p->s->usd_addr && a + n <= p->s->usd_addr + p->s->usd_len)
        return p->usd + (a - p->s->usd_addr);
    return NULL;
}

/* *m: the bytes at [a, a+n) of the chip behind h for a command; CMD_FAIL before a handshake,
   ERROR_ADDRESS outside its memory, CMD_NOT_ALLOWED for access-protected flash. */
static uint8_t access_mem(hnd_t *h, uint32_t a, uint32_t n, int bAny, uint8_t **m)
{
    port_t *p = chip(h);
    int prot;
    if (!p)
        return CMD_FAIL;
    if (!(*m = mem(p, a, n, bAny, &prot)))
        return ERROR_ADDRESS;
    return prot ? CMD_NOT_ALLOWED : SUCCESS;
}

uint8_t TARGET_SetComIntType(uint8_t type)
{
    load();
    g_type = type;
    return SUCCESS;
}

uint8_t SetCOMSettings(hnd_t **ph, int numPort, int speedInBaud, int nbBit, int parity, float nbStopBit)
{
    hnd_t *h = calloc(1, sizeof(hnd_t));
    load();
    h->type = g_type;
    h->num = numPort;
    h->bits = nbBit;
    h->parity = parity;
    *ph = h;
    return SUCCESS;
}

/* Serial types (0, 3, 4): numPort is the COM number. DFU (2): the device index. A port or device
   opened by one handle can't be opened by another until it is closed. */
uint8_t Interface_Open(hnd_t *h)
{
    port_t *p = NULL;
    void **owner;
    int i, k = 0;
    if (h->open)
        return SUCCESS;
    pthread_mutex_lock(&g_lock);
    for (i = 0; i < g_nports && !p; i++)
    {
        if (h->type == 2 ? (g_ports[i].s && k++ == h->num) : g_ports[i].num == h->num)
            p = &g_ports[i];
    }
    owner = p ? (h->type == 2 ? &p->dfu_owner : &p->com_owner) : NULL;
    if (!owner || (*owner && *owner != h))
    {
        pthread_mutex_unlock(&g_lock);
        return h->type == 2 ? CANT_OPEN_DFU : CANT_OPEN_COM;
    }
    *owner = h;
    h->p = p;
    h->open = 1;
    h->init = 0;
    pthread_mutex_unlock(&g_lock);
    return SUCCESS;
}

uint8_t Interface_Close(hnd_t *h)
{
    pthread_mutex_lock(&g_lock);
    if (h && h->open)
    {
        if (h->p->com_owner == h)
            h->p->com_owner = NULL;
        if (h->p->dfu_owner == h)
            h->p->dfu_owner = NULL;
        h->open = h->init = 0;
    }
    pthread_mutex_unlock(&g_lock);
    return SUCCESS;
}

int32_t Interface_is_Open(hnd_t *h)
{
    return h && h->open;
}

uint8_t SetTimeOut(hnd_t *h, uint32_t vms)
{
    return SUCCESS;
}

uint8_t ATBL_SetRts(hnd_t *h, uint8_t val)
{
    h->rts = val;
    return SUCCESS;
}

uint8_t ATBL_SetDtr(hnd_t *h, uint8_t val)
{
    h->dtr = val;
    return SUCCESS;
}

/* The bootloader answers only 8 data bits, even parity on a serial port. */
uint8_t ATBL_Init_BL(hnd_t *h, uint32_t i2cAddr, uint64_t i2cRate, uint8_t i2cDuty)
{
    if (!h || !h->open || !h->p->s || (h->type == 0 && (h->bits != 8 || h->parity != 2)))
        return CANT_INIT_BL;
    h->init = 1;
    return SUCCESS;
}

uint8_t ATBL_GET(hnd_t *h, uint8_t *version, int32_t *cmds)
{
    int i;
    if (!chip(h))
        return CMD_FAIL;
    *version = 0x22;
    for (i = 0; i < 24; i++)
        cmds[i] = 1;
    return SUCCESS;
}

/* The 32-bit product ID, high byte first. */
uint8_t ATBL_GET_ID(hnd_t *h, uint8_t *size, uint8_t *id)
{
    port_t *p = chip(h);
    int i;
    if (!p)
        return CMD_FAIL;
    *size = 4;
    for (i = 0; i < 4; i++)
        id[i] = (uint8_t)(p->s->pid >> (24 - 8 * i));
    return SUCCESS;
}

uint8_t TARGET_GetFlashSize(hnd_t *h, uint32_t addr, int32_t *val)
{
    port_t *p = chip(h);
    uint8_t *m;
    int prot;
    if (!p)
        return CMD_FAIL;
    if (!(m = mem(p, addr, 2, 1, &prot)))
        return ERROR_ADDRESS;
    *val = m[0] | (m[1] << 8);
    return SUCCESS;
}

/* Sector numbers are 16 bit, high byte first; sector n starts at 0x08000000 + n * sectorSize. */
uint8_t ATBL_ERASE(hnd_t *h, uint16_t nbSectors, uint8_t *sectors, uint32_t sectorSize)
{
    uint8_t *m, ret;
    int i;
    if (!chip(h))
        return CMD_FAIL;
    for (i = 0; i < nbSectors; i++)
    {
        uint32_t n = (sectors[2 * i] << 8) | sectors[2 * i + 1];
        if ((ret = access_mem(h, FLASH_BASE + n * sectorSize, sectorSize, 0, &m)) != SUCCESS)
            return ret;
        memset(m, 0xFF, sectorSize);
    }
    return SUCCESS;
}

uint8_t ATBL_UPLOAD(hnd_t *h, uint32_t addr, uint8_t *data, uint32_t len)
{
    uint8_t *m, ret;
    if ((ret = access_mem(h, addr, len, 1, &m)) != SUCCESS)
        return ret;
    memcpy(data, m, len);
    return SUCCESS;
}

/* Flash bytes can only be programmed while erased (0xFF). */
uint8_t ATBL_DNLOAD(hnd_t *h, uint32_t addr, const uint8_t *data, uint32_t len, int truncateLeadFF)
{
    uint8_t *m, ret;
    uint32_t i;
    if ((ret = access_mem(h, addr, len, 0, &m)) != SUCCESS)
        return ret;
    for (i = 0; i < len; i++)
    {
        if (data[i] == 0xFF)
            continue;
        if (m[i] != 0xFF)
            return ERROR_PROG;
        m[i] = data[i];
    }
    return SUCCESS;
}

uint8_t ATBL_VERIFY(hnd_t *h, uint32_t addr, const uint8_t *data, uint32_t len, int truncateLeadFF)
{
    uint8_t *m, ret;
    if ((ret = access_mem(h, addr, len, 0, &m)) != SUCCESS)
        return ret;
    return memcmp(m, data, len) ? ERROR_VERIFY : SUCCESS;
}

uint8_t TARGET_GetUserSystemData(hnd_t *h, uint32_t addr, uint8_t *usd, int32_t len)
{
    port_t *p = chip(h);
    if (!p)
        return CMD_FAIL;
    if (addr < p->s->usd_addr || addr + len > p->s->usd_addr + p->s->usd_len)
        return ERROR_ADDRESS;
    memcpy(usd, p->usd + (addr - p->s->usd_addr), len);
    return SUCCESS;
}

uint8_t TARGET_SetUserSystemData(hnd_t *h, uint32_t addr, const uint8_t *usd, int32_t len)
{
    port_t *p = chip(h);
    int prot;
    if (!p)
        return CMD_FAIL;
    if (addr < p->s->usd_addr || addr + len > p->s->usd_addr + p->s->usd_len)
        return ERROR_ADDRESS;
    prot = p->usd[0] != 0xA5;
    memcpy(p->usd + (addr - p->s->usd_addr), usd, len);
    if (prot && p->usd[0] == 0xA5) /* protection removed: the flash is erased */
        memset(p->flash, 0xFF, p->s->flash_kb * 1024);
    return SUCCESS;
}

/* sLib is never enabled on the simulated chips. */
uint8_t ATBL_GetSlibStatus(hnd_t *h, uint32_t *slib, uint32_t *sector, uint32_t *password)
{
    if (!chip(h))
        return CMD_FAIL;
    *slib = *sector = *password = 0;
    return SUCCESS;
}

uint8_t ATBL_GetSlibStatus_Ex(hnd_t *h, uint32_t *slib, uint32_t *sector1, uint32_t *sector2, uint32_t *password)
{
    if (!chip(h))
        return CMD_FAIL;
    *slib = *sector1 = *sector2 = *password = 0;
    return SUCCESS;
}

/* Names (the serial string: the UID in hex) in 255-char slots of the 9801-char DeviceNameInfo.
   Mono converts that ANSI char array only up to its first NUL, so each slot is filled up with
   spaces and a single NUL follows the last one. */
uint8_t ATBL_GetATDeviceList(uint8_t *num, uint16_t *vid, uint16_t *pid, char *names)
{
    int i, j, k = 0;
    char hex[3];
    load();
    memset(names, 0, NAME_INFO);
    for (i = 0; i < g_nports && k < NAME_INFO / NAME_SLOT; i++)
    {
        if (!g_ports[i].s)
            continue;
        vid[k] = 0x2E3C;
        pid[k] = 0xDF11;
        memset(names + k * NAME_SLOT, ' ', NAME_SLOT);
        for (j = 0; j < 12; j++)
        {
            sprintf(hex, "%02X", g_ports[i].sys[8 + j]);
            memcpy(names + k * NAME_SLOT + 2 * j, hex, 2);
        }
        k++;
    }
    *num = (uint8_t)k;
    return SUCCESS;
}
