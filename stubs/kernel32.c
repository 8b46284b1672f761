/* Stand-in for kernel32's INI calls outside Windows, just the forms StartupAppRestore calls.
   Strings are UTF-16; the INI file is read as UTF-8 text. Built into libkernel32.so beside
   StartupAppRestore.exe. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef uint16_t WCHAR;

/* A new UTF-8 copy of a UTF-16 string; NULL stays NULL. */
static char *to_utf8(const WCHAR *s)
{
    size_t n = 0, i;
    char *out, *p;
    if (!s)
        return NULL;
    while (s[n])
        n++;
    out = p = malloc(n * 3 + 1);
    for (i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) {
            *p++ = c;
        } else if (c < 0x800) {
            *p++ = 0xC0 | c >> 6;
            *p++ = 0x80 | (c & 0x3F);
        } else if (c < 0x10000) {
            *p++ = 0xE0 | c >> 12;
            *p++ = 0x80 | (c >> 6 & 0x3F);
            *p++ = 0x80 | (c & 0x3F);
        } else {
            *p++ = 0xF0 | c >> 18;
            *p++ = 0x80 | (c >> 12 & 0x3F);
            *p++ = 0x80 | (c >> 6 & 0x3F);
            *p++ = 0x80 | (c & 0x3F);
        }
    }
    *p = 0;
    return out;
}

/* Appends UTF-8 text as UTF-16 to buf, stopping at size units; returns the units written. */
static size_t put_utf16(const char *s, WCHAR *buf, size_t size)
{
    const unsigned char *p = (const unsigned char *)s;
    static const unsigned char lead_bits[] = { 0x7F, 0x1F, 0x0F, 0x07 };
    size_t n = 0;
    while (*p && n < size) {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= lead_bits[more];
        while (more-- && (*p & 0xC0) == 0x80)
            c = c << 6 | (*p++ & 0x3F);
        if (c >= 0x10000) {
            if (n + 1 >= size)
                break;
            buf[n++] = 0xD800 + ((c - 0x10000) >> 10);
            c = 0xDC00 + (c & 0x3FF);
        }
        buf[n++] = c;
    }
    return n;
}

/* The file's lines, trimmed, in one buffer; NULL when it can't be read. */
static char **read_lines(const char *path, size_t *count)
{
    FILE *f = fopen(path, "rb");
    char **lines = NULL, *text, *line, *end;
    long len;
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    len = ftell(f);
    rewind(f);
    text = malloc(len + 1);
    text[fread(text, 1, len, f)] = 0;
    fclose(f);
    if (!strncmp(text, "\xEF\xBB\xBF", 3))
        memmove(text, text + 3, len - 2);
    *count = 0;
    for (line = strtok(text, "\n"); line; line = strtok(NULL, "\n")) {
        while (*line == ' ' || *line == '\t')
            line++;
        for (end = line + strlen(line); end > line && strchr(" \t\r", end[-1]); end--)
            *(end - 1) = 0;
        lines = realloc(lines, (*count + 2) * sizeof *lines);
        lines[(*count)++] = line;
    }
    if (!lines)
        lines = malloc(sizeof *lines);
    lines[*count] = text;
    return lines;
}

static void free_lines(char **lines, size_t count)
{
    free(lines[count]);
    free(lines);
}

/* The section name of a "[name]" line, cut out in place; NULL for any other line. */
static char *section_name(char *line)
{
    char *end = strrchr(line, ']');
    if (*line != '[' || !end)
        return NULL;
    *end = 0;
    return line + 1;
}

int GetPrivateProfileStringW(const WCHAR *app, const WCHAR *key, const WCHAR *def, WCHAR *ret, int size, const WCHAR *file)
{
    char *path = to_utf8(file), *sect = to_utf8(app), *name = to_utf8(key), *found = NULL, *value;
    size_t count = 0, i, n = 0;
    char **lines = read_lines(path, &count);
    int in_section = 0;
    for (i = 0; lines && i < count; i++) {
        char *line = lines[i], *s = section_name(line), *eq = strchr(line, '=');
        if (!sect && s) {
            /* every section name, each ending in a NUL, truncated with two NULs */
            size_t k = put_utf16(s, ret + n, size - 1 - n);
            if (n + k + 2 > (size_t)size) {
                n = size - 2;
                ret[n + 1] = 0;
                break;
            }
            n += k;
            ret[n++] = 0;
        } else if (s) {
            in_section = !strcasecmp(s, sect);
        } else if (sect && name && in_section && eq && !found) {
            for (value = eq; value > line && (value[-1] == ' ' || value[-1] == '\t'); value--)
                ;
            *value = 0;
            if (!strcasecmp(line, name))
                for (found = eq + 1; *found == ' ' || *found == '\t'; found++)
                    ;
        }
    }
    if (!sect) {
        ret[n] = 0;
        if (n == 0 && size > 1)
            ret[1] = 0;
    } else {
        value = found ? found : def ? to_utf8(def) : strdup("");
        n = put_utf16(value, ret, size - 1);
        ret[n] = 0;
        if (!found)
            free(value);
    }
    if (lines)
        free_lines(lines, count);
    free(path);
    free(sect);
    free(name);
    return n;
}

int WritePrivateProfileStringW(const WCHAR *app, const WCHAR *key, const WCHAR *val, const WCHAR *file)
{
    char *path = to_utf8(file), *sect = to_utf8(app), **lines;
    size_t count = 0, i;
    int skipping = 0;
    FILE *f;
    if (!sect || key || val || !(lines = read_lines(path, &count)) || !(f = fopen(path, "w"))) {
        free(path);
        free(sect);
        return 0;
    }
    /* no key and no value: the section goes, with its entries */
    for (i = 0; i < count; i++) {
        char *copy = strdup(lines[i]), *s = section_name(copy);
        if (s)
            skipping = !strcasecmp(s, sect);
        if (!skipping)
            fprintf(f, "%s\n", lines[i]);
        free(copy);
    }
    fclose(f);
    free_lines(lines, count);
    free(path);
    free(sect);
    return 1;
}
