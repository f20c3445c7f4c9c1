/*
 * Stand-in for the two ini-file functions of Windows' kernel32 that ClsIni calls by
 * DllImport("kernel32"); built into libkernel32.so beside HX_Load.exe, where Mono finds it.
 * Files hold "[section]" and "key=value" lines; names are compared without regard to case and
 * values are trimmed. Paths come in Windows form ('\' is read as '/'), strings as UTF-8.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Where a key stands in the text: its section's end (NULL: no such section) and its value. */
struct spot {
    const char *section_end;
    const char *value, *value_end;
};

static char *unix_path(const char *path)
{
    char *name = strdup(path), *c;
    for (c = name; *c; c++)
        if (*c == '\\') *c = '/';
    return name;
}

static char *read_file(const char *path)
{
    char *name = unix_path(path), *text;
    long size;
    FILE *f = fopen(name, "rb");
    free(name);
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    size = ftell(f);
    rewind(f);
    text = malloc(size + 1);
    text[fread(text, 1, size, f)] = '\0';
    fclose(f);
    return text;
}

static void trim(const char **start, const char **end)
{
    while (*start < *end && isspace((unsigned char)**start)) (*start)++;
    while (*end > *start && isspace((unsigned char)(*end)[-1])) (*end)--;
}

static int same_name(const char *start, const char *end, const char *name)
{
    size_t n = strlen(name);
    return (size_t)(end - start) == n && strncasecmp(start, name, n) == 0;
}

static void find(const char *text, const char *section, const char *key, struct spot *spot)
{
    const char *line = text, *next, *start, *end, *mark;
    int inside = 0;
    memset(spot, 0, sizeof *spot);
    for (; *line; line = next) {
        end = strchr(line, '\n');
        next = end ? end + 1 : line + strlen(line);
        start = line;
        end = next;
        trim(&start, &end);
        if (start == end) continue;
        if (*start == '[') {
            if (inside) return;
            mark = memchr(start, ']', end - start);
            if (!mark) continue;
            start++;
            trim(&start, &mark);
            inside = same_name(start, mark, section);
            if (inside) spot->section_end = next;
        } else if (inside) {
            spot->section_end = next;
            mark = memchr(start, '=', end - start);
            if (!mark) continue;
            spot->value = mark + 1;
            spot->value_end = end;
            trim(&start, &mark);
            if (same_name(start, mark, key)) {
                trim(&spot->value, &spot->value_end);
                return;
            }
            spot->value = NULL;
        }
    }
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *result, int size, const char *path)
{
    char *text = read_file(path);
    const char *value = def ? def : "", *value_end = value + strlen(value);
    struct spot spot;
    int n = 0;
    if (text) {
        find(text, section, key, &spot);
        if (spot.value) {
            value = spot.value;
            value_end = spot.value_end;
        }
    }
    if (size > 0) {
        n = (int)(value_end - value);
        if (n > size - 1) {
            n = size - 1;
            while (n > 0 && (value[n] & 0xC0) == 0x80) n--; /* no cut inside a UTF-8 character */
        }
        memcpy(result, value, n);
        result[n] = '\0';
    }
    free(text);
    return n;
}

long WritePrivateProfileString(const char *section, const char *key, const char *value,
                               const char *path)
{
    char *text = read_file(path), *name = unix_path(path);
    const char *newline;
    struct spot spot;
    FILE *f;
    if (!text) text = strdup("");
    newline = strstr(text, "\r\n") ? "\r\n" : "\n";
    find(text, section, key, &spot);
    f = fopen(name, "wb");
    free(name);
    if (!f) {
        free(text);
        return 0;
    }
    if (spot.value) {
        fwrite(text, 1, spot.value - text, f);
        fprintf(f, "%s%s", value, spot.value_end);
    } else if (spot.section_end) {
        fwrite(text, 1, spot.section_end - text, f);
        if (spot.section_end[-1] != '\n') fputs(newline, f);
        fprintf(f, "%s=%s%s%s", key, value, newline, spot.section_end);
    } else {
        fputs(text, f);
        if (*text && text[strlen(text) - 1] != '\n') fputs(newline, f);
        fprintf(f, "[%s]%s%s=%s%s", section, newline, key, value, newline);
    }
    fclose(f);
    free(text);
    return 1;
}
