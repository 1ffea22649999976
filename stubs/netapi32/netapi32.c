/* Stand-in for Windows' netapi32.dll: NetLocalGroupAddMembers at level 3. Local group members are kept
 * as "group<TAB>member" lines in %windir%/System32/config/localgroups. Built as libnetapi32.so. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define NERR_Success 0
#define ERROR_INVALID_LEVEL 124
#define ERROR_MEMBER_IN_ALIAS 1378

typedef unsigned short WCHAR;
typedef struct { WCHAR *domainandname; } LOCALGROUP_MEMBERS_INFO_3;

static void to_utf8(const WCHAR *in, char *out, size_t size)
{
    size_t n = 0;
    for (; in && *in && n + 3 < size; in++) {
        if (*in < 0x80) {
            out[n++] = (char)*in;
        } else if (*in < 0x800) {
            out[n++] = (char)(0xC0 | (*in >> 6));
            out[n++] = (char)(0x80 | (*in & 0x3F));
        } else {
            out[n++] = (char)(0xE0 | (*in >> 12));
            out[n++] = (char)(0x80 | ((*in >> 6) & 0x3F));
            out[n++] = (char)(0x80 | (*in & 0x3F));
        }
    }
    out[n] = 0;
}

int NetLocalGroupAddMembers(const WCHAR *servername, const WCHAR *groupname, unsigned int level,
                            LOCALGROUP_MEMBERS_INFO_3 *buf, unsigned int totalentries)
{
    char path[4096], group[512], member[512], wanted[1100], line[1100];
    const char *windir = getenv("windir");
    unsigned int i;
    (void)servername;
    if (level != 3) return ERROR_INVALID_LEVEL;
    snprintf(path, sizeof path, "%s/System32/config/localgroups", windir ? windir : ".");
    to_utf8(groupname, group, sizeof group);
    for (i = 0; i < totalentries; i++) {
        FILE *f;
        to_utf8(buf[i].domainandname, member, sizeof member);
        snprintf(wanted, sizeof wanted, "%s\t%s\n", group, member);
        if ((f = fopen(path, "r")) != NULL) {
            while (fgets(line, sizeof line, f))
                if (strcmp(line, wanted) == 0) { fclose(f); return ERROR_MEMBER_IN_ALIAS; }
            fclose(f);
        }
        if ((f = fopen(path, "a")) == NULL) return 5; /* ERROR_ACCESS_DENIED */
        fputs(wanted, f);
        fclose(f);
    }
    return NERR_Success;
}
