/* Stand-in for the Windows IP Helper library (iphlpapi.dll): GetExtendedTcpTable as
 * 002_PortalPluginsManager's Winsock helper calls it (IPv4, TCP_TABLE_OWNER_PID_ALL). It answers
 * from this machine's TCP table (/proc/net/tcp) and finds each socket's owning process through
 * /proc/<pid>/fd. */
#include <dirent.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define NO_ERROR 0
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NOT_SUPPORTED 50
#define AF_INET_WIN 2

typedef struct {
    unsigned int state;
    unsigned int localAddr;
    unsigned char localPort[4];
    unsigned int remoteAddr;
    unsigned char remotePort[4];
    unsigned int owningPid;
} MIB_TCPROW_OWNER_PID;

/* Linux TCP states (1..11) to the MIB_TCP_STATE numbers. */
static const unsigned int state_map[] = { 0, 5, 3, 4, 6, 7, 11, 1, 8, 10, 2, 9 };

/* The process holding the socket with this inode, 0 when none (e.g. TIME_WAIT). */
static unsigned int owner_of(unsigned long inode)
{
    char wanted[64], path[1024], link[128];
    DIR *proc, *fds;
    struct dirent *p, *f;
    unsigned int pid = 0;

    if (inode == 0 || (proc = opendir("/proc")) == NULL)
        return 0;
    snprintf(wanted, sizeof wanted, "socket:[%lu]", inode);
    while (pid == 0 && (p = readdir(proc)) != NULL) {
        if (p->d_name[0] < '0' || p->d_name[0] > '9')
            continue;
        snprintf(path, sizeof path, "/proc/%s/fd", p->d_name);
        if ((fds = opendir(path)) == NULL)
            continue;
        while ((f = readdir(fds)) != NULL) {
            ssize_t n;
            snprintf(path, sizeof path, "/proc/%s/fd/%s", p->d_name, f->d_name);
            n = readlink(path, link, sizeof link - 1);
            if (n > 0) {
                link[n] = 0;
                if (strcmp(link, wanted) == 0) {
                    pid = (unsigned int)atoi(p->d_name);
                    break;
                }
            }
        }
        closedir(fds);
    }
    closedir(proc);
    return pid;
}

unsigned int GetExtendedTcpTable(void *pTcpTable, unsigned int *pdwSize, int bOrder, unsigned int ulAf,
                                 int TableClass, unsigned int Reserved)
{
    MIB_TCPROW_OWNER_PID rows[4096];
    unsigned int count = 0, needed;
    char line[512];
    FILE *tcp;

    if (ulAf != AF_INET_WIN)
        return ERROR_NOT_SUPPORTED;
    if ((tcp = fopen("/proc/net/tcp", "r")) == NULL)
        return ERROR_NOT_SUPPORTED;
    fgets(line, sizeof line, tcp); /* header */
    while (count < 4096 && fgets(line, sizeof line, tcp) != NULL) {
        unsigned int laddr, lport, raddr, rport, st;
        unsigned long inode;
        if (sscanf(line, " %*d: %x:%x %x:%x %x %*s %*s %*s %*s %*s %lu", &laddr, &lport, &raddr, &rport, &st, &inode) != 6)
            continue;
        MIB_TCPROW_OWNER_PID *r = &rows[count++];
        memset(r, 0, sizeof *r);
        r->state = st < 12 ? state_map[st] : 0;
        r->localAddr = laddr;   /* /proc prints the address as the host-order value of the network bytes */
        r->remoteAddr = raddr;
        r->localPort[0] = (unsigned char)(lport >> 8);   /* ports in network byte order */
        r->localPort[1] = (unsigned char)lport;
        r->remotePort[0] = (unsigned char)(rport >> 8);
        r->remotePort[1] = (unsigned char)rport;
        r->owningPid = owner_of(inode);
    }
    fclose(tcp);

    needed = sizeof(unsigned int) + count * sizeof(MIB_TCPROW_OWNER_PID);
    if (pTcpTable == NULL || *pdwSize < needed) {
        *pdwSize = needed;
        return ERROR_INSUFFICIENT_BUFFER;
    }
    memcpy(pTcpTable, &count, sizeof count);
    memcpy((char *)pTcpTable + sizeof count, rows, count * sizeof(MIB_TCPROW_OWNER_PID));
    *pdwSize = needed;
    return NO_ERROR;
}
