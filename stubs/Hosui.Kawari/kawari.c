/*
 * Stand-in for the Kawari engine that Hosui loads as Hosui.Kawari.dll. It is not Kawari: it keeps a
 * table of variables and answers the DEBUG/1.0 requests that Hosui's debugger sends (GET Variables,
 * POST/PUT/DELETE Variable, GET Evaluate with ${name} and $(set name value)), so that Hosui's
 * debugger runs without the real engine.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "kawari.h"

#ifdef _WIN32
#include <windows.h>
#endif

typedef struct
{
    char *name;
    char **values;
    int count;
} Variable;

static Variable *variables;
static int variableCount;

/* A growable string. */
typedef struct
{
    char *text;
    int length;
    int capacity;
} Buffer;

static void append(Buffer *b, const char *text, int length)
{
    if (b->length + length + 1 > b->capacity)
    {
        b->capacity = (b->length + length + 1) * 2;
        b->text = realloc(b->text, b->capacity);
    }
    memcpy(b->text + b->length, text, length);
    b->length += length;
    b->text[b->length] = '\0';
}

static void appends(Buffer *b, const char *text)
{
    append(b, text, (int)strlen(text));
}

static char *copy(const char *text, int length)
{
    char *s = malloc(length + 1);
    memcpy(s, text, length);
    s[length] = '\0';
    return s;
}

static Variable *find(const char *name)
{
    for (int i = 0; i < variableCount; i++)
        if (strcmp(variables[i].name, name) == 0)
            return &variables[i];
    return NULL;
}

static void freeValues(Variable *v)
{
    for (int i = 0; i < v->count; i++)
        free(v->values[i]);
    free(v->values);
}

static void removeVariable(const char *name)
{
    Variable *v = find(name);
    if (v == NULL)
        return;
    freeValues(v);
    free(v->name);
    *v = variables[--variableCount];
}

static void setVariable(const char *name, char **values, int count)
{
    Variable *v = find(name);
    if (v == NULL)
    {
        variables = realloc(variables, sizeof(Variable) * (variableCount + 1));
        v = &variables[variableCount++];
        v->name = copy(name, (int)strlen(name));
    }
    else
        freeValues(v);

    v->values = malloc(sizeof(char *) * (count > 0 ? count : 1));
    for (int i = 0; i < count; i++)
        v->values[i] = copy(values[i], (int)strlen(values[i]));
    v->count = count;
}

static void clearVariables(void)
{
    while (variableCount > 0)
        removeVariable(variables[0].name);
}

/* Evaluates length bytes of script into out: ${name} gives the first value, $(set name value)
   sets the variable and gives nothing, and other text stays as it is. */
static void evaluate(const char *script, int length, Buffer *out)
{
    int i = 0;
    while (i < length)
    {
        if (script[i] == '$' && i + 1 < length && (script[i + 1] == '{' || script[i + 1] == '('))
        {
            char open = script[i + 1], close = open == '{' ? '}' : ')';
            int depth = 1, end = i + 2;
            for (; end < length && depth > 0; end++)
            {
                if (script[end] == open)
                    depth++;
                else if (script[end] == close)
                    depth--;
            }

            if (depth == 0)
            {
                const char *inner = script + i + 2;
                int innerLength = end - 1 - (i + 2);

                if (open == '{')
                {
                    char *name = copy(inner, innerLength);
                    Variable *v = find(name);
                    if (v != NULL && v->count > 0)
                        appends(out, v->values[0]);
                    free(name);
                    i = end;
                    continue;
                }

                if (innerLength > 4 && strncmp(inner, "set ", 4) == 0)
                {
                    const char *name = inner + 4;
                    const char *space = memchr(name, ' ', innerLength - 4);
                    int nameLength = space != NULL ? (int)(space - name) : innerLength - 4;
                    Buffer value = { NULL, 0, 0 };
                    appends(&value, "");
                    if (space != NULL)
                        evaluate(space + 1, (int)(inner + innerLength - space - 1), &value);

                    char *n = copy(name, nameLength);
                    setVariable(n, &value.text, 1);
                    free(n);
                    free(value.text);
                    i = end;
                    continue;
                }
            }
        }
        append(out, script + i, 1);
        i++;
    }
}

/* Writes "ValueN: text" with each backslash doubled. */
static void appendValue(Buffer *out, int index, const char *text, int length)
{
    char head[32];
    sprintf(head, "Value%d: ", index);
    appends(out, head);
    for (int i = 0; i < length; i++)
    {
        if (text[i] == '\\')
            append(out, "\\", 1);
        append(out, text + i, 1);
    }
    appends(out, "\r\n");
}

char *kawari_request(const char *request, int length, int *responseLength)
{
    char verb[16] = "", id[64] = "";
    char **references = NULL;
    int referenceCount = 0;
    Buffer out = { NULL, 0, 0 };

    /* Reads the request line by line, CRLF or LF, until the blank line. */
    const char *p = request, *last = request + length;
    for (int first = 1; p < last; first = 0)
    {
        const char *eol = memchr(p, '\n', last - p);
        int lineLength = (int)((eol != NULL ? eol : last) - p);
        char *line = copy(p, lineLength > 0 && p[lineLength - 1] == '\r' ? lineLength - 1 : lineLength);
        p = eol != NULL ? eol + 1 : last;

        const char *colon = strchr(line, ':');
        int index;
        if (first)
            sscanf(line, "%15s", verb);
        else if (line[0] == '\0')
            p = last;
        else if (strncmp(line, "ID: ", 4) == 0)
            sscanf(line + 4, "%63s", id);
        else if (colon != NULL && sscanf(line, "Reference%d:", &index) == 1 && index >= 0)
        {
            if (index >= referenceCount)
            {
                references = realloc(references, sizeof(char *) * (index + 1));
                for (; referenceCount <= index; referenceCount++)
                    references[referenceCount] = NULL;
            }
            free(references[index]);
            const char *value = colon[1] == ' ' ? colon + 2 : colon + 1;
            references[index] = copy(value, (int)strlen(value));
        }
        free(line);
    }

    for (int i = 0; i < referenceCount; i++)
        if (references[i] == NULL)
            references[i] = copy("", 0);

    int ok = 1;
    Buffer values = { NULL, 0, 0 };
    appends(&values, "");
    if (strcmp(verb, "GET") == 0 && strcmp(id, "Variables") == 0)
    {
        for (int i = 0; i < variableCount; i++)
        {
            Buffer v = { NULL, 0, 0 };
            appends(&v, variables[i].name);
            append(&v, "\x01", 1);
            for (int k = 0; k < variables[i].count; k++)
            {
                if (k > 0)
                    append(&v, "\x02", 1);
                appends(&v, variables[i].values[k]);
            }
            appendValue(&values, i, v.text, v.length);
            free(v.text);
        }
    }
    else if ((strcmp(verb, "POST") == 0 || strcmp(verb, "PUT") == 0)
             && strcmp(id, "Variable") == 0 && referenceCount > 0)
        setVariable(references[0], references + 1, referenceCount - 1);
    else if (strcmp(verb, "DELETE") == 0 && strcmp(id, "Variable") == 0 && referenceCount > 0)
        removeVariable(references[0]);
    else if (strcmp(verb, "GET") == 0 && strcmp(id, "Evaluate") == 0 && referenceCount > 0)
    {
        Buffer result = { NULL, 0, 0 };
        appends(&result, "");
        evaluate(references[0], (int)strlen(references[0]), &result);
        appendValue(&values, 0, result.text, result.length);
        free(result.text);
    }
    else
        ok = 0;

    appends(&out, ok ? "DEBUG/1.0 200 OK\r\n" : "DEBUG/1.0 400 Bad Request\r\n");
    append(&out, values.text, values.length);
    appends(&out, "\r\n");
    free(values.text);

    for (int i = 0; i < referenceCount; i++)
        free(references[i]);
    free(references);

    *responseLength = out.length;
    return out.text;
}

KAWARI_API int KAWARI_CALL load(char *dir, int len)
{
    (void)dir;
    (void)len;
    clearVariables();
    return 1;
}

KAWARI_API int KAWARI_CALL unload(void)
{
    clearVariables();
    return 1;
}

/* The response is in memory that the caller frees with Marshal.FreeHGlobal. */
KAWARI_API char *KAWARI_CALL debug(char *request, int *len)
{
    int length;
    char *response = kawari_request(request, *len, &length);
#ifdef _WIN32
    char *h = LocalAlloc(LMEM_FIXED, length > 0 ? length : 1);
    memcpy(h, response, length);
    free(response);
    response = h;
#endif
    *len = length;
    return response;
}
