/* Stand-in for the IP helper API of iphlpapi.dll: GetBestInterface, which 085's Win32NetApi calls
 * before it writes an ARP entry. The kernel names the source address of a route to the address
 * (a UDP socket connected to it), and the index is that of the interface holding that address.
 * Mono reaches it through the dllmap in bin/Peldatro.Common.dll.config. */
#include <ifaddrs.h>
#include <net/if.h>
#include <netinet/in.h>
#include <stdint.h>
#include <sys/socket.h>
#include <unistd.h>

#define NO_ERROR 0
#define ERROR_NOT_FOUND 1168

/* dest: IPv4 address in network byte order, as BitConverter.ToUInt32 reads GetAddressBytes() */
int GetBestInterface(uint32_t dest, uint32_t *index)
{
    struct sockaddr_in to = { .sin_family = AF_INET, .sin_port = htons(9), .sin_addr.s_addr = dest }, from;
    socklen_t len = sizeof from;
    struct ifaddrs *list, *a;
    int rc = ERROR_NOT_FOUND, s = socket(AF_INET, SOCK_DGRAM, 0);

    if (s < 0)
        return rc;
    if (connect(s, (struct sockaddr *)&to, sizeof to) == 0 && getsockname(s, (struct sockaddr *)&from, &len) == 0
        && getifaddrs(&list) == 0) {
        for (a = list; a; a = a->ifa_next)
            if (a->ifa_addr && a->ifa_addr->sa_family == AF_INET
                && ((struct sockaddr_in *)a->ifa_addr)->sin_addr.s_addr == from.sin_addr.s_addr) {
                *index = if_nametoindex(a->ifa_name);
                rc = NO_ERROR;
                break;
            }
        freeifaddrs(list);
    }
    close(s);
    return rc;
}
