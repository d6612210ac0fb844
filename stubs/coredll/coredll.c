/*
 * Stand-in for coredll.dll, the Windows CE system library, which no machine here has. Mono maps
 * the library's coredll.dll imports onto it (src/SybeVo.FontDialog.dll.config). It holds only the
 * functions the library calls. Resources are read from PE files (resource-only DLLs such as a
 * .mui); a relative name is opened from the current directory. The device's properties come
 * from settings (environment variables):
 *   COREDLL_PLATFORMTYPE  SPI_GETPLATFORMTYPE, "PocketPC" unless set
 *   COREDLL_OEMINFO       SPI_GETOEMINFO, empty unless set
 *   COREDLL_LOGPIXELS     GetDeviceCaps LOGPIXELSX and LOGPIXELSY, 96 unless set
 */
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define RT_MENU 4
#define RT_STRING 6
#define MF_POPUP 0x10
#define MF_END 0x80
#define LMEM_ZEROINIT 0x40
#define SPI_GETPLATFORMTYPE 0x101
#define SPI_GETOEMINFO 0x102
#define LOGPIXELSX 88
#define LOGPIXELSY 90

typedef struct {
	uint8_t *data;
	size_t size;
	size_t rsrc; /* file offset of the resource directory, 0 where there is none */
} module;

/* laid out as ReadDllResources.cs declares it */
typedef struct {
	uint32_t cbSize, fMask, fType, fState;
	int32_t wID, hSubMenu, hbmpChecked, hbmpUnchecked, dwItemData;
	uint16_t *dwTypeData;
	uint32_t cch;
	int32_t hbmpItem;
} MENUITEMINFO;

static uint32_t u16(const module *m, size_t at)
{
	return at + 2 <= m->size ? m->data[at] | m->data[at + 1] << 8 : 0;
}

static uint32_t u32(const module *m, size_t at)
{
	return u16(m, at) | u16(m, at + 2) << 16;
}

/* file offset of an RVA, 0 where no section holds it */
static size_t rva_offset(const module *m, uint32_t rva)
{
	size_t pe = u32(m, 0x3c), sec = pe + 24 + u16(m, pe + 20);
	for (uint32_t i = 0; i < u16(m, pe + 6); i++, sec += 40) {
		uint32_t va = u32(m, sec + 12);
		if (rva >= va && rva < va + u32(m, sec + 16))
			return rva - va + u32(m, sec + 20);
	}
	return 0;
}

/* converts between encodings; returns the bytes written, cut after a whole character */
static size_t convert(const char *to, const char *from, const void *in, size_t inlen, void *out, size_t outlen)
{
	iconv_t cd = iconv_open(to, from);
	char *src = (char *)in, *dst = out;
	size_t left = outlen;
	if (cd == (iconv_t)-1)
		return 0;
	iconv(cd, &src, &inlen, &dst, &left);
	iconv_close(cd);
	return outlen - left;
}

/* the entry of resource directory dir with this ID (any where id < 0), 0 where there is none */
static uint32_t find_entry(const module *m, uint32_t dir, int id)
{
	size_t at = m->rsrc + (dir & 0x7fffffff);
	uint32_t n = u16(m, at + 12) + u16(m, at + 14);
	for (uint32_t i = 0; i < n; i++)
		if (id < 0 || u32(m, at + 16 + i * 8) == (uint32_t)id)
			return u32(m, at + 20 + i * 8);
	return 0;
}

/* data of resource type/id in its first language, NULL where there is none */
static const uint8_t *find_resource(const module *m, int type, int id, uint32_t *size)
{
	uint32_t e;
	size_t leaf, at;
	if (!m || !m->rsrc || !(e = find_entry(m, 0, type)) || !(e = find_entry(m, e, id)) || !(e = find_entry(m, e, -1)))
		return NULL;
	leaf = m->rsrc + e;
	at = rva_offset(m, u32(m, leaf));
	*size = u32(m, leaf + 4);
	return at && at + *size <= m->size ? m->data + at : NULL;
}

intptr_t LoadLibrary(const char *name)
{
	FILE *f = fopen(name, "rb");
	module *m;
	size_t pe, opt;
	if (!f)
		return 0;
	m = calloc(1, sizeof *m);
	fseek(f, 0, SEEK_END);
	m->size = ftell(f);
	rewind(f);
	m->data = malloc(m->size);
	if (fread(m->data, 1, m->size, f) != m->size)
		m->size = 0;
	fclose(f);
	pe = u32(m, 0x3c);
	if (u16(m, 0) != 0x5a4d || u32(m, pe) != 0x4550) {
		free(m->data);
		free(m);
		return 0;
	}
	/* the resource table is data directory 2 of the optional header */
	opt = pe + 24;
	m->rsrc = rva_offset(m, u32(m, opt + (u16(m, opt) == 0x20b ? 112 : 96) + 16));
	return (intptr_t)m;
}

int FreeLibrary(intptr_t h)
{
	module *m = (module *)h;
	if (!m)
		return 0;
	free(m->data);
	free(m);
	return 1;
}

/* string id is entry id%16 of block id/16+1; copied as UTF-8, as Mono hands a StringBuilder */
intptr_t LoadString(intptr_t h, int id, char *buffer, int max)
{
	uint32_t size, at = 0, len, i;
	const uint8_t *p = find_resource((module *)h, RT_STRING, id / 16 + 1, &size);
	if (!p || max < 1)
		return 0;
	for (i = 0; i < (uint32_t)id % 16 && at + 2 <= size; i++)
		at += 2 + 2 * (p[at] | p[at + 1] << 8);
	if (at + 2 > size)
		return 0;
	len = p[at] | p[at + 1] << 8;
	if (!len || at + 2 + 2 * len > size)
		return 0;
	buffer[convert("UTF-8", "UTF-16LE", p + at + 2, 2 * len, buffer, max - 1)] = 0;
	return len;
}

/* the menu handle points at the template's first item */
intptr_t LoadMenuW(intptr_t h, int id)
{
	uint32_t size;
	const uint8_t *p = find_resource((module *)h, RT_MENU, id, &size);
	return p ? (intptr_t)(p + 4 + (p[2] | p[3] << 8)) : 0;
}

/* walks one level of a menu template from *p and leaves *p after it; returns the text of the
   item with command ID item at any depth, or at position item on this level */
static const uint16_t *find_item(const uint16_t **p, int item, int by_position)
{
	const uint16_t *found = NULL, *text, *sub;
	for (int pos = 0;; pos++) {
		uint16_t flags = *(*p)++;
		int id = flags & MF_POPUP ? -1 : *(*p)++;
		for (text = *p; *(*p)++;)
			;
		if (!found && (by_position ? pos == item : !(flags & MF_POPUP) && id == item))
			found = text;
		if (flags & MF_POPUP && (sub = find_item(p, by_position ? -1 : item, by_position)) && !found)
			found = sub;
		if (flags & MF_END)
			return found;
	}
}

int GetMenuItemInfoW(intptr_t menu, int item, int by_position, MENUITEMINFO *info)
{
	const uint16_t *p = (const uint16_t *)menu, *text;
	uint32_t n = 0;
	if (!p || !(text = find_item(&p, item, by_position)))
		return 0;
	if (info->dwTypeData && info->cch) {
		for (; n + 1 < info->cch && text[n]; n++)
			info->dwTypeData[n] = text[n];
		info->dwTypeData[n] = 0;
	}
	info->cch = n;
	return 1;
}

intptr_t LocalAlloc(int flags, int bytes)
{
	return (intptr_t)(flags & LMEM_ZEROINIT ? calloc(1, bytes) : malloc(bytes));
}

intptr_t LocalFree(intptr_t mem)
{
	free((void *)mem);
	return 0;
}

int SystemParametersInfo(uint32_t action, uint32_t param, void *pv, uint32_t winini)
{
	const char *value;
	size_t n;
	if (action == SPI_GETPLATFORMTYPE) {
		value = getenv("COREDLL_PLATFORMTYPE");
		snprintf(pv, param, "%s", value ? value : "PocketPC");
		return 1;
	}
	if (action == SPI_GETOEMINFO && param >= 2) {
		value = getenv("COREDLL_OEMINFO");
		n = value ? convert("UTF-16LE", "UTF-8", value, strlen(value), pv, param - 2) : 0;
		memset((char *)pv + n, 0, 2);
		return 1;
	}
	return 0;
}

int GetDeviceCaps(intptr_t hdc, int index)
{
	const char *value = getenv("COREDLL_LOGPIXELS");
	if (index != LOGPIXELSX && index != LOGPIXELSY)
		return 0;
	return value ? atoi(value) : 96;
}
