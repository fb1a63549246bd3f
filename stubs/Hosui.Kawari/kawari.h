/* Stand-in for the Kawari engine: the functions that Hosui's LocalModule imports from
   Hosui.Kawari.dll, and the request handler that the stand-in server shares. */
#ifndef KAWARI_H
#define KAWARI_H

#ifdef _WIN32
#define KAWARI_API __declspec(dllexport)
#define KAWARI_CALL __stdcall
#else
#define KAWARI_API __attribute__((visibility("default")))
#define KAWARI_CALL
#endif

KAWARI_API int KAWARI_CALL load(char *dir, int len);
KAWARI_API int KAWARI_CALL unload(void);
KAWARI_API char *KAWARI_CALL debug(char *request, int *len);

/* Answers one DEBUG/1.0 request; the response is malloc'd and *responseLength bytes long. */
char *kawari_request(const char *request, int length, int *responseLength);

#endif
