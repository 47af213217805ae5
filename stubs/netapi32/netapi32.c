/* Stands in for Windows' netapi32.dll (the network browser): NetServerEnum at level 101 and
 * NetApiBufferFree, as ServerEnumerator (src/ServerEnumerator.cs) calls them through
 * DllImport("netapi32.dll"). The network is the file named by the environment variable
 * NETAPI32_SERVERS, read on every call: a line a machine, its name, then its SV_TYPE bits in hex
 * (e.g. "ALPHA 8003"). With no such file the network has no machines. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct {
    uint32_t platform_id;
    uint16_t *name;            /* UTF-16, as LPWStr */
    uint32_t version_major;
    uint32_t version_minor;
    uint32_t type;
    uint16_t *comment;
} SERVER_INFO_101;            /* 40 bytes on 64-bit, 24 on 32-bit */

#define ERROR_INVALID_LEVEL 124
#define PLATFORM_ID_NT 500

/* servername (NULL: this machine) and domain (NULL: the primary domain) both mean the one list;
 * every entry comes back in the one buffer, so prefmaxlen and resume_handle are not used. */
int NetServerEnum(const uint16_t *servername, uint32_t level, void **bufptr, uint32_t prefmaxlen,
                  uint32_t *entriesread, uint32_t *totalentries, uint32_t servertype,
                  const uint16_t *domain, uint32_t *resume_handle)
{
    char name[256];
    unsigned int bits;
    size_t count = 0, chars = 0;
    const char *path = getenv("NETAPI32_SERVERS");
    FILE *f = path ? fopen(path, "r") : NULL;

    *bufptr = NULL;
    *entriesread = *totalentries = 0;
    if (level != 101) { if (f) fclose(f); return ERROR_INVALID_LEVEL; }
    if (!f) return 0;

    while (fscanf(f, "%255s %x", name, &bits) == 2)
        if (bits & servertype) { count++; chars += strlen(name) + 1; }
    if (count == 0) { fclose(f); return 0; }

    /* One block, as NetApiBufferFree frees it whole: the entries, then their names. */
    SERVER_INFO_101 *info = calloc(1, count * sizeof(SERVER_INFO_101) + chars * sizeof(uint16_t));
    uint16_t *text = (uint16_t *)(info + count);
    size_t i = 0;
    rewind(f);
    while (i < count && fscanf(f, "%255s %x", name, &bits) == 2) {
        if (!(bits & servertype)) continue;
        info[i].platform_id = PLATFORM_ID_NT;
        info[i].type = bits;
        info[i].name = text;
        for (const char *c = name; *c; c++) *text++ = (unsigned char)*c;  /* NetBIOS names are ASCII */
        *text++ = 0;
        i++;
    }
    fclose(f);
    *bufptr = info;
    *entriesread = *totalentries = (uint32_t)count;
    return 0;
}

int NetApiBufferFree(void *buffer)
{
    free(buffer);
    return 0;
}
