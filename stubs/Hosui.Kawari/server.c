/*
 * Stand-in for a Kawari engine already running in its baseware, which Hosui's RemoteModule attaches
 * to. It serves the stand-in engine of kawari.c on 127.0.0.1 at the given port: one request per
 * connection, read until the client shuts its sending side, answered, then closed.
 *
 * Usage: kawari-server PORT
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "kawari.h"

#ifdef _WIN32
#include <winsock2.h>
#define close closesocket
#else
#include <arpa/inet.h>
#include <netinet/in.h>
#include <sys/socket.h>
#include <unistd.h>
#endif

int main(int argc, char **argv)
{
    if (argc < 2)
    {
        fprintf(stderr, "usage: %s PORT\n", argv[0]);
        return 2;
    }

#ifdef _WIN32
    WSADATA wsa;
    WSAStartup(MAKEWORD(2, 2), &wsa);
#endif

    struct sockaddr_in address;
    memset(&address, 0, sizeof(address));
    address.sin_family = AF_INET;
    address.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    address.sin_port = htons((unsigned short)atoi(argv[1]));

    int listener = (int)socket(AF_INET, SOCK_STREAM, 0);
    int reuse = 1;
    setsockopt(listener, SOL_SOCKET, SO_REUSEADDR, (const char *)&reuse, sizeof(reuse));
    if (bind(listener, (struct sockaddr *)&address, sizeof(address)) != 0 || listen(listener, 8) != 0)
    {
        perror("kawari-server");
        return 1;
    }

    load(NULL, 0);
    for (;;)
    {
        int client = (int)accept(listener, NULL, NULL);
        if (client < 0)
            continue;

        char *request = NULL;
        int length = 0, n;
        char chunk[4096];
        while ((n = recv(client, chunk, sizeof(chunk), 0)) > 0)
        {
            request = realloc(request, length + n);
            memcpy(request + length, chunk, n);
            length += n;
        }

        int responseLength;
        char *response = kawari_request(request != NULL ? request : "", length, &responseLength);
        for (int sent = 0; sent < responseLength && (n = send(client, response + sent, responseLength - sent, 0)) > 0; sent += n)
            ;
        free(response);
        free(request);
        close(client);
    }
}
