/* Stand-in for the terminal maker's melecr.dll, written from Galleza.Ecr.Bridge's calls only (EcrMethods.cs).
 * Built as melecr.dll.so by stubs/melecr.targets. sale and echo send one request to the terminal at the host and
 * port given to init10 and read one reply, framed as TcpComm frames its messages: a 2-byte big-endian length, then
 * "ECR0101Q/<SALE|ECHO>/<request fields>" out and "ECR0101R/<response fields>" back, the fields separated by '/'.
 * The structs are PosDto's as the marshaller lays them out: one char* per string field, in declaration order. */
#include <netdb.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

enum { SALE_REQUEST_FIELDS = 13, SALE_RESPONSE_FIELDS = 14, ECHO_REQUEST_FIELDS = 1, ECHO_RESPONSE_FIELDS = 2 };

static char pos_host[256];
static char pos_port[8];
static char reply[65536]; /* the response fields point into the last reply; the marshaller copies them out */

void init10(char **host, intptr_t port, intptr_t logLevel)
{
    snprintf(pos_host, sizeof pos_host, "%s", *host);
    snprintf(pos_port, sizeof pos_port, "%d", (int)port);
    (void)logLevel;
}

static int read_full(int fd, char *buffer, size_t length)
{
    for (ssize_t n; length > 0; buffer += n, length -= (size_t)n)
        if ((n = read(fd, buffer, length)) <= 0)
            return 0;
    return 1;
}

static int connect_pos(void)
{
    struct addrinfo hints = { .ai_family = AF_UNSPEC, .ai_socktype = SOCK_STREAM }, *addresses, *a;
    int fd = -1;
    if (getaddrinfo(pos_host, pos_port, &hints, &addresses) != 0)
        return -1;
    for (a = addresses; a != NULL && fd < 0; a = a->ai_next)
        if ((fd = socket(a->ai_family, a->ai_socktype, a->ai_protocol)) >= 0 && connect(fd, a->ai_addr, a->ai_addrlen) != 0)
        {
            close(fd);
            fd = -1;
        }
    freeaddrinfo(addresses);
    return fd;
}

/* Sends the request fields, splits the reply into the response fields; 0 when the terminal can't be reached. */
static int transact(const char *type, char **request, int requestFields, char **response, int responseFields)
{
    unsigned char frame[4096];
    size_t length = (size_t)snprintf((char *)frame + 2, sizeof frame - 2, "ECR0101Q/%s", type);
    for (int i = 0; i < requestFields && length < sizeof frame - 2; i++)
        length += (size_t)snprintf((char *)frame + 2 + length, sizeof frame - 2 - length, "/%s", request[i] ? request[i] : "");
    if (length >= sizeof frame - 2)
        return 0;
    frame[0] = (unsigned char)(length >> 8);
    frame[1] = (unsigned char)length;

    int fd = connect_pos();
    if (fd < 0)
        return 0;
    unsigned char prefix[2];
    int ok = write(fd, frame, length + 2) == (ssize_t)(length + 2) && read_full(fd, (char *)prefix, 2);
    size_t replyLength = ok ? (size_t)(prefix[0] << 8 | prefix[1]) : 0;
    ok = ok && read_full(fd, reply, replyLength);
    close(fd);
    reply[replyLength] = '\0';
    if (!ok || strncmp(reply, "ECR0101R/", 9) != 0)
        return 0;

    char *field = reply + 9;
    for (int i = 0; i < responseFields; i++)
    {
        response[i] = field;
        char *separator = i < responseFields - 1 ? strchr(field, '/') : NULL;
        if (separator != NULL)
        {
            *separator = '\0';
            field = separator + 1;
        }
        else
            field += strlen(field);
    }
    return 1;
}

int sale(char **request, char **response)
{
    return transact("SALE", request, SALE_REQUEST_FIELDS, response, SALE_RESPONSE_FIELDS);
}

int echo(char **request, char **response)
{
    return transact("ECHO", request, ECHO_REQUEST_FIELDS, response, ECHO_RESPONSE_FIELDS);
}
