/* CalvoZo.WindowsMobile.IPUtil.Interop: the native part of CalvoZo.WindowsMobile's IPUtil for Linux.
 * Ping (a raw ICMP socket, needs root), the IP configuration as the XML document IPUtil.GetIPConfig
 * deserializes, and the renewal of a DHCP lease by the system's DHCP client (ISC dhclient). */
#define _GNU_SOURCE
#include <arpa/inet.h>
#include <dirent.h>
#include <glob.h>
#include <iconv.h>
#include <ifaddrs.h>
#include <net/if.h>
#include <net/if_arp.h>
#include <net/route.h>
#include <netinet/ip.h>
#include <netinet/ip_icmp.h>
#include <poll.h>
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/wait.h>
#include <time.h>
#include <unistd.h>

static long now_ms(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec * 1000L + t.tv_nsec / 1000000;
}

static uint16_t checksum(const unsigned char *p, int n)
{
    uint32_t s = 0;
    uint16_t w;
    for (; n > 0; n -= 2, p += 2) {
        w = 0;
        memcpy(&w, p, n > 1 ? 2 : 1);
        s += w;
    }
    while (s >> 16)
        s = (s & 0xffff) + (s >> 16);
    return ~s;
}

/* One echo request; returns the round trip in ms, or -1 when no answer to it came within timeOut. */
int CalvoZo_WindowsMobile_IPUtil_Ping(const char *target, int maxHops, int sendSize, int timeOut,
                                      int *ttl, int64_t *ipAddress, int *status)
{
    static const int unreach[] = { 11002, 11003, 11004, 11005, 11009, 11012, 11002, 11003 };
    static uint16_t sequence;
    struct sockaddr_in to = { .sin_family = AF_INET }, from;
    socklen_t fromLen;
    unsigned char in[1500], *out;
    int s, i, n, st, rtt = -1, len = 8 + (sendSize > 0 ? sendSize : 0);
    uint16_t id = htons(getpid()), seq = htons(__sync_add_and_fetch(&sequence, 1));
    long start, left;

    if (inet_pton(AF_INET, target, &to.sin_addr) != 1 || (s = socket(AF_INET, SOCK_RAW, IPPROTO_ICMP)) < 0)
        return -1;
    out = calloc(1, len);
    struct icmphdr *h = (struct icmphdr *)out;
    h->type = ICMP_ECHO;
    h->un.echo.id = id;
    h->un.echo.sequence = seq;
    for (i = 8; i < len; i++)
        out[i] = 'a' + (i - 8) % 23;
    h->checksum = checksum(out, len);
    setsockopt(s, IPPROTO_IP, IP_TTL, &maxHops, sizeof maxHops);
    start = now_ms();
    if (sendto(s, out, len, 0, (struct sockaddr *)&to, sizeof to) == len) {
        struct pollfd p = { s, POLLIN, 0 };
        while ((left = timeOut - (now_ms() - start)) >= 0 && poll(&p, 1, left) > 0) {
            fromLen = sizeof from;
            if ((n = recvfrom(s, in, sizeof in, 0, (struct sockaddr *)&from, &fromLen)) < 0)
                break;
            struct iphdr *ip = (struct iphdr *)in;
            struct icmphdr *r = (struct icmphdr *)(in + ip->ihl * 4), *e = r;
            if (n < ip->ihl * 4 + 8)
                continue;
            if (r->type == ICMP_ECHOREPLY && from.sin_addr.s_addr == to.sin_addr.s_addr)
                st = 0;
            else if (r->type == ICMP_DEST_UNREACH || r->type == ICMP_TIME_EXCEEDED ||
                     r->type == ICMP_PARAMETERPROB || r->type == ICMP_SOURCE_QUENCH) {
                /* an error quotes the IP header and the first 8 bytes of the request it answers */
                struct iphdr *o = (struct iphdr *)(r + 1);
                e = (struct icmphdr *)((unsigned char *)o + o->ihl * 4);
                if (n < (unsigned char *)(e + 1) - in || o->daddr != to.sin_addr.s_addr || e->type != ICMP_ECHO)
                    continue;
                st = r->type == ICMP_DEST_UNREACH ? (r->code < 8 ? unreach[r->code] : 11003)
                   : r->type == ICMP_TIME_EXCEEDED ? 11013 + (r->code == 1)
                   : r->type == ICMP_PARAMETERPROB ? 11015 : 11016;
            } else
                continue;
            if (e->un.echo.id != id || e->un.echo.sequence != seq)
                continue;
            rtt = now_ms() - start;
            *ttl = ip->ttl;
            *ipAddress = (uint32_t)from.sin_addr.s_addr;
            *status = st;
            break;
        }
    }
    free(out);
    close(s);
    return rtt;
}

static void append(char *list, size_t size, const char *address)
{
    size_t n = strlen(list);
    snprintf(list + n, size - n, "%s%s", n ? ";" : "", address);
}

static void text(FILE *x, const char *tag, const char *value)
{
    fprintf(x, "<%s>", tag);
    for (; *value; value++)
        if (*value == '&') fputs("&amp;", x);
        else if (*value == '<') fputs("&lt;", x);
        else if (*value == '>') fputs("&gt;", x);
        else fputc(*value, x);
    fprintf(x, "</%s>", tag);
}

static void list(FILE *x, const char *tag, const char *value)
{
    if (*value)
        text(x, tag, value);
}

static void date(FILE *x, const char *tag, time_t t)
{
    char s[32];
    strftime(s, sizeof s, "%Y-%m-%dT%H:%M:%S", localtime(&t));
    text(x, tag, s);
}

/* The newest lease that dhclient recorded in /var/lib/dhcp for interface ifn: its address, or 0. */
static in_addr_t lease(const char *ifn, in_addr_t *server, time_t *obtained, time_t *expires)
{
    glob_t g;
    char line[512], s[64];
    struct in_addr a = { 0 }, srv = { 0 };
    struct tm tm = { 0 };
    long seconds = 0;
    int in = 0, match = 0;
    in_addr_t best = 0;
    size_t i;

    *expires = 0;
    if (glob("/var/lib/dhcp/dhclient*.leases", 0, NULL, &g))
        return 0;
    for (i = 0; i < g.gl_pathc; i++) {
        FILE *f = fopen(g.gl_pathv[i], "r");
        while (f && fgets(line, sizeof line, f)) {
            char *p = line + strspn(line, " \t");
            if (!strncmp(p, "lease {", 7))
                in = 1, match = 0, a.s_addr = srv.s_addr = 0, seconds = 0, tm.tm_year = 0;
            else if (in && *p == '}') {
                time_t t = timegm(&tm);
                in = 0;
                if (match && a.s_addr && tm.tm_year && t > *expires)
                    best = a.s_addr, *server = srv.s_addr, *expires = t, *obtained = t - seconds;
            } else if (sscanf(p, "interface \"%63[^\"]\"", s) == 1)
                match = !strcmp(s, ifn);
            else if (sscanf(p, "fixed-address %63[0-9.]", s) == 1)
                inet_pton(AF_INET, s, &a);
            else if (sscanf(p, "option dhcp-server-identifier %63[0-9.]", s) == 1)
                inet_pton(AF_INET, s, &srv);
            else if (sscanf(p, "option dhcp-lease-time %ld", &seconds) != 1 &&
                     sscanf(p, "expire %*d %d/%d/%d %d:%d:%d", &tm.tm_year, &tm.tm_mon, &tm.tm_mday,
                            &tm.tm_hour, &tm.tm_min, &tm.tm_sec) == 6)
                tm.tm_year -= 1900, tm.tm_mon--; /* dhclient writes its times in UTC */
        }
        if (f)
            fclose(f);
    }
    globfree(&g);
    return best;
}

/* Writes the configuration as a null-terminated UTF-16 XML document into the 32000-byte buffer. */
int CalvoZo_WindowsMobile_IPUtil_IPConfig(char *buffer)
{
    struct ifaddrs *all, *i, *j;
    char host[256] = "", domain[256] = "", dns[512] = "", line[512], s[256], *doc = NULL;
    char ips[512], masks[512], gws[512], dhcp[32], mac[18], desc[256];
    size_t size = 0, inLeft, outLeft = 31998;
    struct in_addr a;
    FILE *f, *x;
    time_t obtained = 0, expires;
    int sock, forward = 0, ok;

    if (getifaddrs(&all))
        return 0;
    gethostname(host, sizeof host - 1);
    if ((f = fopen("/etc/resolv.conf", "r"))) {
        while (fgets(line, sizeof line, f))
            if (sscanf(line, "nameserver %255s", s) == 1 && inet_pton(AF_INET, s, &a) == 1)
                append(dns, sizeof dns, s);
            else if (sscanf(line, "domain %255s", s) == 1 || (!*domain && sscanf(line, "search %255s", s) == 1))
                strcpy(domain, s);
        fclose(f);
    }
    if ((f = fopen("/proc/sys/net/ipv4/ip_forward", "r"))) {
        fscanf(f, "%d", &forward);
        fclose(f);
    }
    sock = socket(AF_INET, SOCK_DGRAM, 0);
    x = open_memstream(&doc, &size);
    fputs("<IPConfig>", x);
    text(x, "HostName", host);
    text(x, "DomainName", domain);
    /* no NetBIOS name server: a broadcast node */
    fprintf(x, "<NodeType>1</NodeType><EnableRouting>%s</EnableRouting><EnableProxy>false</EnableProxy><Adapters>",
            forward ? "true" : "false");
    for (i = all; i; i = i->ifa_next) {
        if (!i->ifa_addr || i->ifa_addr->sa_family != AF_INET)
            continue;
        for (j = all; j != i; j = j->ifa_next)
            if (j->ifa_addr && j->ifa_addr->sa_family == AF_INET && !strcmp(j->ifa_name, i->ifa_name))
                break;
        if (j != i)
            continue; /* this interface was written already */
        /* DHCP-enabled when dhclient holds an unexpired lease for one of the interface's addresses */
        in_addr_t server = 0, leased = lease(i->ifa_name, &server, &obtained, &expires);
        ok = 0;
        *ips = *masks = *gws = *dhcp = 0;
        for (j = i; j; j = j->ifa_next)
            if (j->ifa_addr && j->ifa_addr->sa_family == AF_INET && !strcmp(j->ifa_name, i->ifa_name)) {
                ok |= leased && leased == ((struct sockaddr_in *)j->ifa_addr)->sin_addr.s_addr && expires > time(NULL);
                append(ips, sizeof ips, inet_ntoa(((struct sockaddr_in *)j->ifa_addr)->sin_addr));
                append(masks, sizeof masks, inet_ntoa(((struct sockaddr_in *)j->ifa_netmask)->sin_addr));
            }
        if ((f = fopen("/proc/net/route", "r"))) {
            unsigned dst, flags;
            while (fgets(line, sizeof line, f))
                if (sscanf(line, "%255s %x %x %x", s, &dst, &a.s_addr, &flags) == 4 &&
                    !strcmp(s, i->ifa_name) && !dst && (flags & RTF_GATEWAY))
                    append(gws, sizeof gws, inet_ntoa(a));
            fclose(f);
        }
        struct ifreq r = { 0 };
        strncpy(r.ifr_name, i->ifa_name, IFNAMSIZ - 1);
        ioctl(sock, SIOCGIFHWADDR, &r);
        unsigned char *m = (unsigned char *)r.ifr_hwaddr.sa_data;
        snprintf(mac, sizeof mac, "%02X-%02X-%02X-%02X-%02X-%02X", m[0], m[1], m[2], m[3], m[4], m[5]);
        snprintf(s, sizeof s, "/sys/class/net/%s/ifalias", i->ifa_name);
        *desc = 0;
        if ((f = fopen(s, "r"))) {
            if (fgets(desc, sizeof desc, f))
                desc[strcspn(desc, "\n")] = 0;
            fclose(f);
        }
        if (ok && server)
            a.s_addr = server, strcpy(dhcp, inet_ntoa(a));
        fprintf(x, "<Adapter><Type>%s</Type>", r.ifr_hwaddr.sa_family == ARPHRD_ETHER ? "Ethernet"
                : r.ifr_hwaddr.sa_family == ARPHRD_PPP ? "PPP" : "IP");
        text(x, "Name", i->ifa_name);
        list(x, "IPAddressList", ips);
        list(x, "IPMaskList", masks);
        list(x, "GatewayList", gws);
        text(x, "Description", *desc ? desc : i->ifa_name);
        fprintf(x, "<Index>%u</Index>", if_nametoindex(i->ifa_name));
        text(x, "MACAddress", mac);
        list(x, "DNSServerList", dns);
        fprintf(x, "<DHCPEnabled>%s</DHCPEnabled>", ok ? "true" : "false");
        list(x, "DHCPServerList", dhcp);
        if (ok) {
            date(x, "LeaseObtained", obtained);
            date(x, "LeaseExpires", expires);
        }
        fputs("</Adapter>", x);
    }
    fputs("</Adapters></IPConfig>", x);
    fclose(x);
    close(sock);
    freeifaddrs(all);

    iconv_t cd = iconv_open("UTF-16LE", "UTF-8");
    char *inp = doc, *outp = buffer;
    inLeft = size;
    ok = cd != (iconv_t)-1 && iconv(cd, &inp, &inLeft, &outp, &outLeft) != (size_t)-1;
    if (cd != (iconv_t)-1)
        iconv_close(cd);
    outp[0] = outp[1] = 0;
    free(doc);
    return ok;
}

/* Restarts the dhclient that runs for the interface, with its own command line; true when it got a lease. */
int CalvoZo_WindowsMobile_IPUtil_RenewAddress(int index)
{
    char ifn[IF_NAMESIZE], path[300], args[4096], *argv[64], *b;
    struct dirent *d;
    DIR *proc;
    pid_t pid = 0, child;
    int n = 0, i, st;
    size_t len;
    time_t start = time(NULL), obtained = 0, expires;
    in_addr_t server;

    if (!if_indextoname(index, ifn) || !(proc = opendir("/proc")))
        return 0;
    while (!pid && (d = readdir(proc))) {
        snprintf(path, sizeof path, "/proc/%s/cmdline", d->d_name);
        FILE *f = fopen(path, "r");
        if (!f)
            continue;
        len = fread(args, 1, sizeof args - 1, f);
        fclose(f);
        args[len] = 0;
        for (n = 0, b = args; b < args + len && n < 63; b += strlen(b) + 1)
            argv[n++] = b;
        argv[n] = NULL;
        b = n ? strrchr(argv[0], '/') : NULL;
        if (n > 1 && !strcmp(b ? b + 1 : argv[0], "dhclient") && !strcmp(argv[n - 1], ifn))
            pid = atoi(d->d_name);
    }
    closedir(proc);
    if (!pid || kill(pid, SIGTERM)) /* dhclient stops on SIGTERM without releasing the lease */
        return 0;
    for (i = 0; i < 50 && !kill(pid, 0); i++)
        usleep(100000);
    /* it stays in the foreground until it has a lease, or has given up, and then goes to the background */
    if ((child = fork()) == 0) {
        sigset_t none;
        sigemptyset(&none);
        sigprocmask(SIG_SETMASK, &none, NULL);
        for (i = 3; i < 1024; i++)
            close(i);
        execvp(argv[0], argv);
        _exit(127);
    }
    if (child < 0 || waitpid(child, &st, 0) != child || !WIFEXITED(st) || WEXITSTATUS(st))
        return 0;
    return lease(ifn, &server, &obtained, &expires) && obtained >= start;
}
