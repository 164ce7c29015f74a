/*
 * Stand-in for the Win32 profile functions of kernel32 (GetPrivateProfileIntW,
 * GetPrivateProfileStringW, WritePrivateProfileStringW), which Module1 declares as
 * DllImport("kernel32") and which Windows alone has. Built as libkernel32.so beside DalnoRa.dll,
 * where Mono finds it. Strings come as UTF-16, as Mono passes them for CharSet.Unicode; the file is
 * read and written as UTF-8 text of "[Section]" and "key=value" lines, names matched without case.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

typedef uint16_t wchar16;

/* UTF-16 to a new UTF-8 string; NULL stays NULL. */
static char *to_utf8(const wchar16 *s)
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
            *p++ = 0xC0 | (c >> 6);
            *p++ = 0x80 | (c & 0x3F);
        } else if (c < 0x10000) {
            *p++ = 0xE0 | (c >> 12);
            *p++ = 0x80 | ((c >> 6) & 0x3F);
            *p++ = 0x80 | (c & 0x3F);
        } else {
            *p++ = 0xF0 | (c >> 18);
            *p++ = 0x80 | ((c >> 12) & 0x3F);
            *p++ = 0x80 | ((c >> 6) & 0x3F);
            *p++ = 0x80 | (c & 0x3F);
        }
    }
    *p = 0;
    return out;
}

/* UTF-8 into a UTF-16 buffer of size units, cut to size - 1 and NUL-terminated; returns units copied. */
static int to_utf16(const char *s, wchar16 *buf, int size)
{
    const unsigned char *p = (const unsigned char *)s;
    int n = 0;
    if (size <= 0)
        return 0;
    while (*p) {
        uint32_t c = *p++;
        if (c >= 0xF0) {
            c = ((c & 0x07) << 18) | ((p[0] & 0x3F) << 12) | ((p[1] & 0x3F) << 6) | (p[2] & 0x3F);
            p += 3;
        } else if (c >= 0xE0) {
            c = ((c & 0x0F) << 12) | ((p[0] & 0x3F) << 6) | (p[1] & 0x3F);
            p += 2;
        } else if (c >= 0xC0) {
            c = ((c & 0x1F) << 6) | (p[0] & 0x3F);
            p += 1;
        }
        if (c >= 0x10000) {
            if (n + 2 > size - 1)
                break;
            buf[n++] = 0xD800 + ((c - 0x10000) >> 10);
            buf[n++] = 0xDC00 + ((c - 0x10000) & 0x3FF);
        } else {
            if (n + 1 > size - 1)
                break;
            buf[n++] = c;
        }
    }
    buf[n] = 0;
    return n;
}

/* The file's lines, each without its line end. */
typedef struct {
    char **line;
    int count;
    const char *eol;
} Profile;

static int load(Profile *pr, const char *file)
{
    FILE *f = fopen(file, "rb");
    long len;
    char *text, *p;
    pr->line = NULL;
    pr->count = 0;
    pr->eol = "\r\n";
    if (!f)
        return 0;
    fseek(f, 0, SEEK_END);
    len = ftell(f);
    fseek(f, 0, SEEK_SET);
    text = malloc(len + 1);
    len = fread(text, 1, len, f);
    text[len] = 0;
    fclose(f);
    if (len > 0 && !strstr(text, "\r\n"))
        pr->eol = "\n";
    pr->line = malloc(sizeof(char *) * (len + 2));
    for (p = text; *p;) {
        char *end = strchr(p, '\n');
        size_t n = end ? (size_t)(end - p) : strlen(p);
        char *l = malloc(n + 1);
        memcpy(l, p, n);
        l[n] = 0;
        if (n > 0 && l[n - 1] == '\r')
            l[n - 1] = 0;
        pr->line[pr->count++] = l;
        p += end ? n + 1 : n;
    }
    free(text);
    return 1;
}

static void release(Profile *pr)
{
    int i;
    for (i = 0; i < pr->count; i++)
        free(pr->line[i]);
    free(pr->line);
}

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s))
        s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1]))
        *--e = 0;
    return s;
}

/* Whether line i is a section header, and with the name given, whether it is that section's. */
static int is_section(Profile *pr, int i, const char *name)
{
    char buf[1024], *s, *close;
    snprintf(buf, sizeof buf, "%s", pr->line[i]);
    s = trim(buf);
    if (*s != '[' || !(close = strchr(s, ']')))
        return 0;
    *close = 0;
    return !name || !strcasecmp(trim(s + 1), name);
}

/* The line index of the section's header, or -1. */
static int find_section(Profile *pr, const char *section)
{
    int i;
    for (i = 0; i < pr->count; i++)
        if (is_section(pr, i, section))
            return i;
    return -1;
}

/* The line index of the key inside the section that starts at header, or -1; *value points into it. */
static int find_key(Profile *pr, int header, const char *key, char **value)
{
    int i;
    for (i = header + 1; i < pr->count && !is_section(pr, i, NULL); i++) {
        char *eq = strchr(pr->line[i], '=');
        char buf[1024];
        if (!eq || (size_t)(eq - pr->line[i]) >= sizeof buf)
            continue;
        memcpy(buf, pr->line[i], eq - pr->line[i]);
        buf[eq - pr->line[i]] = 0;
        if (!strcasecmp(trim(buf), key)) {
            if (value)
                *value = eq + 1;
            return i;
        }
    }
    return -1;
}

/* A copy of the value of section/key, or NULL when the file, section or key is missing. */
static char *read_value(const wchar16 *section, const wchar16 *key, const wchar16 *file)
{
    char *s = to_utf8(section), *k = to_utf8(key), *fn = to_utf8(file), *value, *result = NULL;
    Profile pr;
    int header;
    if (s && k && fn && load(&pr, fn)) {
        header = find_section(&pr, s);
        if (header >= 0 && find_key(&pr, header, k, &value) >= 0) {
            char *v = trim(value);
            result = strdup(v);
        }
        release(&pr);
    }
    free(s);
    free(k);
    free(fn);
    return result;
}

int GetPrivateProfileIntW(const wchar16 *section, const wchar16 *key, int defaultValue, const wchar16 *file)
{
    char *value = read_value(section, key, file);
    int result;
    if (!value)
        return defaultValue;
    result = (int)strtol(value, NULL, 10);
    free(value);
    return result;
}

int GetPrivateProfileStringW(const wchar16 *section, const wchar16 *key, const wchar16 *defaultValue,
                             wchar16 *returned, int size, const wchar16 *file)
{
    char *value = read_value(section, key, file);
    int n;
    if (!value)
        value = defaultValue ? to_utf8(defaultValue) : strdup("");
    n = to_utf16(value, returned, size);
    free(value);
    return n;
}

int WritePrivateProfileStringW(const wchar16 *section, const wchar16 *key, const wchar16 *value, const wchar16 *file)
{
    char *s = to_utf8(section), *k = to_utf8(key), *v = to_utf8(value), *fn = to_utf8(file);
    Profile pr;
    FILE *f;
    int header, i, at = -1, drop_from = -1, drop_to = -1, ok = 0;
    char *added[2] = { NULL, NULL };

    if (!s || !fn)
        goto done;
    load(&pr, fn);
    header = find_section(&pr, s);
    if (!k) {
        /* a NULL key deletes the whole section */
        if (header >= 0) {
            drop_from = header;
            for (drop_to = header + 1; drop_to < pr.count && !is_section(&pr, drop_to, NULL); drop_to++)
                ;
        }
    } else {
        int line = header >= 0 ? find_key(&pr, header, k, NULL) : -1;
        if (!v) {
            /* a NULL value deletes the key */
            if (line >= 0) {
                drop_from = line;
                drop_to = line + 1;
            }
        } else {
            added[1] = malloc(strlen(k) + strlen(v) + 2);
            sprintf(added[1], "%s=%s", k, v);
            if (line >= 0) {
                free(pr.line[line]);
                pr.line[line] = added[1];
                added[1] = NULL;
            } else if (header >= 0) {
                /* after the section's last line that is not blank */
                for (at = header, i = header + 1; i < pr.count && !is_section(&pr, i, NULL); i++)
                    if (pr.line[i][strspn(pr.line[i], " \t")])
                        at = i;
                at++;
            } else {
                added[0] = malloc(strlen(s) + 3);
                sprintf(added[0], "[%s]", s);
                at = pr.count;
            }
        }
    }

    if (drop_from < 0 && at < 0 && !(k && v)) {
        ok = 1;  /* nothing to delete */
    } else if ((f = fopen(fn, "wb"))) {
        for (i = 0; i <= pr.count; i++) {
            if (i == at) {
                if (added[0])
                    fprintf(f, "%s%s", added[0], pr.eol);
                fprintf(f, "%s%s", added[1], pr.eol);
            }
            if (i < pr.count && (i < drop_from || i >= drop_to))
                fprintf(f, "%s%s", pr.line[i], pr.eol);
        }
        ok = fclose(f) == 0;
    }
    release(&pr);
    free(added[0]);
    free(added[1]);
done:
    free(s);
    free(k);
    free(v);
    free(fn);
    return ok;
}
