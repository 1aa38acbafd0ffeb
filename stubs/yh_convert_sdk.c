/*
 * Stand-in for the native conversion SDK yh_convert_sdk.dll and for the conversion service behind
 * its base URL, neither of which can be had here. It renders, converts and recognises nothing.
 * Instead each conversion writes a plain text stand-in document of its format (OFD or PDF) that
 * records what it was asked: one "page:" line a source, in order, holding the source's first line
 * when the source is text; the metas, semantics and permissions JSON it received; the dpi; each
 * attachment; each mark with every field read from the unmanaged blocks. Mark and permission calls
 * copy their source document and add a line. Info and text calls read such documents back, and
 * "OCR" is the source's first line. A real deployment puts the vendor's yh_convert_sdk.dll beside
 * the program instead. Only the functions that ConvertAgent calls are here.
 * Built by stubs/yh_convert_sdk.targets as yh_convert_sdk.dll.so, the name .NET looks for.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define STATUS_OK 0
#define STATUS_ERROR 1
#define SEPARATOR "||"

/* The unmanaged blocks that DataCodec writes (src/DataCodec.cs gives their layout). */
typedef struct { int pageIndex; double x, y, width, height; } MarkPosition;
typedef struct { const char *text; const char *fontName; double fontSize; } TextInfo;
typedef struct { const unsigned char *imageData; const char *imageType; int imageDataLen; int printable; int visible; } ImageInfo;
typedef struct { const unsigned char *imageData; const char *imageType; int imageDataLen; } ImgInfo;
typedef struct { const char *name; const char *filePath; } AttachmentInfo;

typedef struct { int type; } Agent;

/* A document or JSON text built in memory. */
typedef struct { FILE *f; char *buf; size_t size; } Doc;

/* The whole file, NUL-terminated, or NULL when it can't be read. */
static char *read_file(const char *path, long *len)
{
    FILE *f = path ? fopen(path, "rb") : NULL;
    char *data = NULL;
    if (f && fseek(f, 0, SEEK_END) == 0 && (*len = ftell(f)) >= 0 && fseek(f, 0, SEEK_SET) == 0) {
        data = malloc(*len + 1);
        if (data && fread(data, 1, *len, f) != (size_t)*len) {
            free(data);
            data = NULL;
        }
        if (data)
            data[*len] = '\0';
    }
    if (f)
        fclose(f);
    return data;
}

/* The length of the first line of data (NUL-terminated at len) when it is text, or -1 when it holds a NUL byte. */
static long first_line(const char *data, long len)
{
    return memchr(data, '\0', len) ? -1 : (long)strcspn(data, "\r\n");
}

/* Nonzero when data is a stand-in document of fmt ("OFD" or "PDF"), or of either for NULL. */
static int is_doc(const char *data, const char *fmt)
{
    return (fmt ? strncmp(data, fmt, 3) == 0 : (strncmp(data, "OFD", 3) == 0 || strncmp(data, "PDF", 3) == 0))
        && strncmp(data + 3, " stand-in document\n", 19) == 0;
}

static int doc_begin(Doc *d, void *agent)
{
    d->f = open_memstream(&d->buf, &d->size);
    return agent != NULL;
}

/* Writes the document to out when ok; the status code. */
static int doc_end(Doc *d, int ok, const char *out)
{
    FILE *f;
    fclose(d->f);
    if (ok) {
        f = out ? fopen(out, "wb") : NULL;
        ok = f && fwrite(d->buf, 1, d->size, f) == d->size;
        if (f && fclose(f) != 0)
            ok = 0;
    }
    free(d->buf);
    return ok ? STATUS_OK : STATUS_ERROR;
}

/* Starts a new document of fmt. */
static int doc_new(Doc *d, void *agent, const char *fmt)
{
    int ok = doc_begin(d, agent);
    fprintf(d->f, "%s stand-in document\n", fmt);
    return ok;
}

/* Starts a copy of src, which must be a stand-in document of fmt. */
static int doc_copy(Doc *d, void *agent, const char *fmt, const char *src)
{
    long len;
    char *data = read_file(src, &len);
    int ok = doc_begin(d, agent) && data && is_doc(data, fmt);
    if (ok)
        fwrite(data, 1, len, d->f);
    free(data);
    return ok;
}

static void put_page(FILE *f, const char *data, long len)
{
    long lineLen = first_line(data, len);
    fprintf(f, "page: %.*s\n", (int)(lineLen < 0 ? 0 : lineLen), data);
}

/* One page for each "||"-separated path; 0 when one can't be read. */
static int put_path_pages(FILE *f, const char *srcArr)
{
    char *paths = strdup(srcArr ? srcArr : ""), *path = paths, *end, *data;
    long len;
    int ok = 1;
    for (; ok && path; path = end ? end + strlen(SEPARATOR) : NULL) {
        if ((end = strstr(path, SEPARATOR)))
            *end = '\0';
        if ((ok = (data = read_file(path, &len)) != NULL))
            put_page(f, data, len);
        free(data);
    }
    free(paths);
    return ok;
}

/* One page for each image block; 0 when there are none or one has no data. */
static int put_image_pages(FILE *f, int count, ImgInfo **images)
{
    char *data;
    int i;
    for (i = 0; i < count; ++i) {
        if (!images || !images[i] || !images[i]->imageData)
            return 0;
        data = malloc(images[i]->imageDataLen + 1);
        memcpy(data, images[i]->imageData, images[i]->imageDataLen);
        data[images[i]->imageDataLen] = '\0';
        put_page(f, data, images[i]->imageDataLen);
        free(data);
    }
    return count > 0;
}

static void put_metas(FILE *f, const char *metas, const char *semantics)
{
    if (metas && *metas)
        fprintf(f, "metas: %s\n", metas);
    if (semantics && *semantics)
        fprintf(f, "semantics: %s\n", semantics);
}

/* The dpi, then each attachment with its size; 0 when one can't be read. */
static int put_attachments(FILE *f, int dpi, int count, AttachmentInfo **attachs)
{
    char *data;
    long len;
    int i;
    fprintf(f, "dpi: %d\n", dpi);
    for (i = 0; i < count; ++i) {
        if (!attachs || !attachs[i] || !(data = read_file(attachs[i]->filePath, &len)))
            return 0;
        fprintf(f, "attachment: name=\"%s\" path=\"%s\" bytes=%ld\n", attachs[i]->name ? attachs[i]->name : "", attachs[i]->filePath, len);
        free(data);
    }
    return 1;
}

/* A mark line: the position, then the text, the image type and size, and the flags (printable < 0: none). */
static int put_mark(FILE *f, const MarkPosition *p, const TextInfo *t, const char *imageType, long imageBytes, int printable, int visible)
{
    if (!p)
        return 0;
    fprintf(f, "mark: page=%d x=%g y=%g width=%g height=%g", p->pageIndex, p->x, p->y, p->width, p->height);
    if (t)
        fprintf(f, " text=\"%s\" font=\"%s\" size=%g", t->text ? t->text : "", t->fontName ? t->fontName : "", t->fontSize);
    if (imageType)
        fprintf(f, " image=%s bytes=%ld", imageType, imageBytes);
    if (printable >= 0)
        fprintf(f, " printable=%d visible=%d", printable, visible);
    fputc('\n', f);
    return 1;
}

static void put_json_str(FILE *f, const char *s, long n)
{
    long i;
    fputc('"', f);
    for (i = 0; i < n; ++i) {
        unsigned char c = (unsigned char)s[i];
        if (c == '"' || c == '\\')
            fprintf(f, "\\%c", c);
        else if (c < 0x20)
            fprintf(f, "\\u%04x", c);
        else
            fputc(c, f);
    }
    fputc('"', f);
}

/* Closes a JSON text and hands it on as a buffer for YH_DeleteMem. */
static char *json_end(Doc *j, int *len)
{
    fclose(j->f);
    *len = (int)j->size;
    return j->buf;
}

/* {"0": first page's text, ...} of a stand-in document. */
static char *pages_json(const char *doc, int *len)
{
    Doc j;
    const char *line;
    int n = 0;
    doc_begin(&j, NULL);
    fputc('{', j.f);
    for (line = doc; line; line = strchr(line, '\n') ? strchr(line, '\n') + 1 : NULL) {
        if (strncmp(line, "page: ", 6) == 0) {
            fprintf(j.f, "%s\"%d\":", n ? "," : "", n);
            put_json_str(j.f, line + 6, (long)strcspn(line + 6, "\n"));
            ++n;
        }
    }
    fputc('}', j.f);
    return json_end(&j, len);
}

/* The value of the first line of doc that starts with key, up to its end, or NULL. */
static const char *find_line(const char *doc, const char *key, long *valueLen)
{
    const char *line;
    for (line = doc; line; line = strchr(line, '\n') ? strchr(line, '\n') + 1 : NULL) {
        if (strncmp(line, key, strlen(key)) == 0) {
            *valueLen = (long)strcspn(line + strlen(key), "\n");
            return line + strlen(key);
        }
    }
    return NULL;
}

int YH_InitSDK(void)
{
    return STATUS_OK;
}

int YH_InitSDKWithConfigFile(const char *configFilePath)
{
    FILE *f = configFilePath ? fopen(configFilePath, "r") : NULL;
    if (!f)
        return STATUS_ERROR;
    fclose(f);
    return STATUS_OK;
}

void YH_DeleteMem(void *data)
{
    free(data);
}

void *YH_InitAgent(int convertAgentType, const char *baseUrl)
{
    Agent *agent;
    if ((convertAgentType != 0 && convertAgentType != 1) || !baseUrl || !*baseUrl)
        return NULL;
    agent = malloc(sizeof(Agent));
    agent->type = convertAgentType;
    return agent;
}

void *YH_FinalizeAgent(void *convertAgent)
{
    free(convertAgent);
    return NULL;
}

int YH_OfficeMultiToOFD(void *convertAgent, const char *srcFilePathArr, const char *outFilePath, const char *metasStr, const char *semanticsStr)
{
    Doc d;
    int ok = doc_new(&d, convertAgent, "OFD") && put_path_pages(d.f, srcFilePathArr);
    put_metas(d.f, metasStr, semanticsStr);
    return doc_end(&d, ok, outFilePath);
}

int YH_OfficeToOFD(void *convertAgent, const char *srcFilePath, const char *outFilePath, const char *metasStr, const char *semanticsStr)
{
    return YH_OfficeMultiToOFD(convertAgent, srcFilePath, outFilePath, metasStr, semanticsStr);
}

int YH_OfficeMultiToPDF(void *convertAgent, const char *srcFilePathArr, const char *outFilePath, const char *metasStr)
{
    Doc d;
    int ok = doc_new(&d, convertAgent, "PDF") && put_path_pages(d.f, srcFilePathArr);
    put_metas(d.f, metasStr, NULL);
    return doc_end(&d, ok, outFilePath);
}

int YH_OfficeToPDF(void *convertAgent, const char *srcFilePath, const char *outFilePath, const char *metasStr)
{
    return YH_OfficeMultiToPDF(convertAgent, srcFilePath, outFilePath, metasStr);
}

/* [{"FileName":..., "FileSize":...}], then the metas object that a stand-in document records. */
char *YH_GetMetaData(void *convertAgent, const char *srcFilePath, int *metaDataLen)
{
    Doc j;
    long len, metasLen;
    const char *name, *metas;
    char *data = convertAgent ? read_file(srcFilePath, &len) : NULL;
    if (!data)
        return NULL;
    name = strrchr(srcFilePath, '/') ? strrchr(srcFilePath, '/') + 1 : srcFilePath;
    doc_begin(&j, NULL);
    fputs("[{\"FileName\":", j.f);
    put_json_str(j.f, name, (long)strlen(name));
    fprintf(j.f, ",\"FileSize\":\"%ld\"}", len);
    if (is_doc(data, NULL) && (metas = find_line(data, "metas: ", &metasLen)))
        fprintf(j.f, ",%.*s", (int)metasLen, metas);
    fputc(']', j.f);
    free(data);
    return json_end(&j, metaDataLen);
}

/* {"PageCount":..., "FileSize":...} of an OFD stand-in document. */
char *YH_GetOFDFileInfo(void *convertAgent, const char *srcFilePath, int *fileInfoLen)
{
    Doc j;
    long len, pageCount = 0;
    const char *line;
    char *data = convertAgent ? read_file(srcFilePath, &len) : NULL;
    if (!data || !is_doc(data, "OFD")) {
        free(data);
        return NULL;
    }
    for (line = data; (line = strstr(line, "\npage: ")); ++line)
        ++pageCount;
    doc_begin(&j, NULL);
    fprintf(j.f, "{\"PageCount\":\"%ld\",\"FileSize\":\"%ld\"}", pageCount, len);
    free(data);
    return json_end(&j, fileInfoLen);
}

static int images_to_double_layer(void *convertAgent, const char *fmt, const char *srcFilePathArr, const char *outFilePath, const char *metasStr, int attachCount, AttachmentInfo **attachsStructArr, int dpi, char **pagesJson, int *textLen)
{
    Doc d;
    int ok = doc_new(&d, convertAgent, fmt) && put_path_pages(d.f, srcFilePathArr);
    put_metas(d.f, metasStr, NULL);
    ok = ok && put_attachments(d.f, dpi, attachCount, attachsStructArr);
    if (pagesJson) {
        fflush(d.f);
        *pagesJson = pages_json(d.buf, textLen);
    }
    return doc_end(&d, ok, outFilePath);
}

int YH_ImagesToDoubleLayerOFD(void *convertAgent, const char *srcFilePathArr, const char *outFilePath, const char *metasStr, int attachCount, AttachmentInfo **attachsStructArr, int dpi)
{
    return images_to_double_layer(convertAgent, "OFD", srcFilePathArr, outFilePath, metasStr, attachCount, attachsStructArr, dpi, NULL, NULL);
}

/* The double-layer OFD, returning {"0": the first image's text, ...}. */
char *YH_ImagesToDoubleLayerOFDAndGetText(void *convertAgent, const char *srcFilePathArr, const char *outFilePath, const char *metasStr, int attachCount, AttachmentInfo **attachsStructArr, int dpi, int *textLen)
{
    char *text = NULL;
    if (images_to_double_layer(convertAgent, "OFD", srcFilePathArr, outFilePath, metasStr, attachCount, attachsStructArr, dpi, &text, textLen) != STATUS_OK) {
        free(text);
        return NULL;
    }
    return text;
}

int YH_ImagesToDoubleLayerPDF(void *convertAgent, const char *srcFilePathArr, const char *outFilePath, const char *metasStr, int attachCount, AttachmentInfo **attachsStructArr, int dpi)
{
    return images_to_double_layer(convertAgent, "PDF", srcFilePathArr, outFilePath, metasStr, attachCount, attachsStructArr, dpi, NULL, NULL);
}

static int add_image_mark(void *convertAgent, const char *fmt, const char *srcFilePath, const char *outFilePath, const void *imageData, int imageDataLen, const char *imageType, const MarkPosition *markPositionStruct, int printable, int visible)
{
    Doc d;
    int ok = doc_copy(&d, convertAgent, fmt, srcFilePath) && imageData && imageType
        && put_mark(d.f, markPositionStruct, NULL, imageType, imageDataLen, printable, visible);
    return doc_end(&d, ok, outFilePath);
}

static int add_image_mark_by_file_path(void *convertAgent, const char *fmt, const char *srcFilePath, const char *outFilePath, const char *imageFilePath, const char *imageType, const MarkPosition *markPositionStruct, int printable, int visible)
{
    long len;
    char *data = read_file(imageFilePath, &len);
    int status = add_image_mark(convertAgent, fmt, srcFilePath, outFilePath, data, (int)len, imageType, markPositionStruct, printable, visible);
    free(data);
    return status;
}

static int add_image_mark_by_image_info(void *convertAgent, const char *fmt, const char *srcFilePath, const char *outFilePath, const ImageInfo *imageInfoStruct, const MarkPosition *markPositionStruct)
{
    if (!imageInfoStruct)
        return STATUS_ERROR;
    return add_image_mark(convertAgent, fmt, srcFilePath, outFilePath, imageInfoStruct->imageData, imageInfoStruct->imageDataLen, imageInfoStruct->imageType, markPositionStruct, imageInfoStruct->printable, imageInfoStruct->visible);
}

int YH_AddImageMarkToOFD(void *convertAgent, const char *srcFilePath, const char *outFilePath, const void *imageData, int imageDataLen, const char *imageType, const MarkPosition *markPositionStruct, int printable, int visible)
{
    return add_image_mark(convertAgent, "OFD", srcFilePath, outFilePath, imageData, imageDataLen, imageType, markPositionStruct, printable, visible);
}

int YH_AddImageMarkToOFDByFilePath(void *convertAgent, const char *srcFilePath, const char *outFilePath, const char *imageFilePath, const char *imageType, const MarkPosition *markPositionStruct, int printable, int visible)
{
    return add_image_mark_by_file_path(convertAgent, "OFD", srcFilePath, outFilePath, imageFilePath, imageType, markPositionStruct, printable, visible);
}

int YH_AddImageMarkToOFDByImageInfo(void *convertAgent, const char *srcFilePath, const char *outFilePath, const ImageInfo *imageInfoStruct, const MarkPosition *markPositionStruct)
{
    return add_image_mark_by_image_info(convertAgent, "OFD", srcFilePath, outFilePath, imageInfoStruct, markPositionStruct);
}

int YH_AddImageMarkToPDF(void *convertAgent, const char *srcFilePath, const char *outFilePath, const void *imageData, int imageDataLen, const char *imageType, const MarkPosition *markPositionStruct, int printable, int visible)
{
    return add_image_mark(convertAgent, "PDF", srcFilePath, outFilePath, imageData, imageDataLen, imageType, markPositionStruct, printable, visible);
}

int YH_AddImageMarkToPDFByFilePath(void *convertAgent, const char *srcFilePath, const char *outFilePath, const char *imageFilePath, const char *imageType, const MarkPosition *markPositionStruct, int printable, int visible)
{
    return add_image_mark_by_file_path(convertAgent, "PDF", srcFilePath, outFilePath, imageFilePath, imageType, markPositionStruct, printable, visible);
}

int YH_AddImageMarkToPDFByImageInfo(void *convertAgent, const char *srcFilePath, const char *outFilePath, const ImageInfo *imageInfoStruct, const MarkPosition *markPositionStruct)
{
    return add_image_mark_by_image_info(convertAgent, "PDF", srcFilePath, outFilePath, imageInfoStruct, markPositionStruct);
}

static int add_text_mark(void *convertAgent, const char *fmt, const char *srcFilePath, const char *outFilePath, const TextInfo *textInfoStruct, const MarkPosition *markPositionStruct, int printable, int visible)
{
    Doc d;
    int ok = doc_copy(&d, convertAgent, fmt, srcFilePath) && textInfoStruct
        && put_mark(d.f, markPositionStruct, textInfoStruct, NULL, 0, printable, visible);
    return doc_end(&d, ok, outFilePath);
}

int YH_AddTextMarkToOFD(void *convertAgent, const char *srcFilePath, const char *outFilePath, const TextInfo *textInfoStruct, const MarkPosition *markPositionStruct, int printable, int visible)
{
    return add_text_mark(convertAgent, "OFD", srcFilePath, outFilePath, textInfoStruct, markPositionStruct, printable, visible);
}

int YH_AddTextMarkToPDF(void *convertAgent, const char *srcFilePath, const char *outFilePath, const TextInfo *textInfoStruct, const MarkPosition *markPositionStruct, int printable, int visible)
{
    return add_text_mark(convertAgent, "PDF", srcFilePath, outFilePath, textInfoStruct, markPositionStruct, printable, visible);
}

int YH_AddPermissionToOFD(void *convertAgent, const char *srcFilePath, const char *outFilePath, const char *permissionsStr)
{
    Doc d;
    int ok = doc_copy(&d, convertAgent, "OFD", srcFilePath);
    fprintf(d.f, "permissions: %s\n", permissionsStr ? permissionsStr : "");
    return doc_end(&d, ok, outFilePath);
}

/* An OFD of the images (image blocks, or "||"-separated paths when images is NULL) with a text or image mark. */
static int images_to_ofd(void *convertAgent, int imageInfoCount, ImgInfo **images, const char *srcFilePathArr, const char *outFilePath, const TextInfo *textInfo, const ImageInfo *imageInfo, const MarkPosition *markPositionStruct)
{
    Doc d;
    int ok = doc_new(&d, convertAgent, "OFD")
        && (images ? put_image_pages(d.f, imageInfoCount, images) : put_path_pages(d.f, srcFilePathArr))
        && (textInfo || (imageInfo && imageInfo->imageData && imageInfo->imageType))
        && (textInfo ? put_mark(d.f, markPositionStruct, textInfo, NULL, 0, -1, -1)
                     : put_mark(d.f, markPositionStruct, NULL, imageInfo->imageType, imageInfo->imageDataLen, imageInfo->printable, imageInfo->visible));
    return doc_end(&d, ok, outFilePath);
}

int YH_ImagesToOFDWithTextMark(void *convertAgent, int imageInfoCount, ImgInfo **imageInfoStructArr, const char *outFilePath, const TextInfo *textInfoStruct, const MarkPosition *markPositionStruct)
{
    return images_to_ofd(convertAgent, imageInfoCount, imageInfoStructArr, NULL, outFilePath, textInfoStruct, NULL, markPositionStruct);
}

int YH_ImagesToOFDWithTextMarkByFilePath(void *convertAgent, const char *srcFilePathArr, const char *outFilePath, const TextInfo *textInfoStruct, const MarkPosition *markPositionStruct)
{
    return images_to_ofd(convertAgent, 0, NULL, srcFilePathArr, outFilePath, textInfoStruct, NULL, markPositionStruct);
}

int YH_ImagesToOFDWithImageMark(void *convertAgent, int imageInfoCount, ImgInfo **imageInfoStructArr, const char *outFilePath, const ImageInfo *markImageInfoStruct, const MarkPosition *markPositionStruct)
{
    return images_to_ofd(convertAgent, imageInfoCount, imageInfoStructArr, NULL, outFilePath, NULL, markImageInfoStruct, markPositionStruct);
}

int YH_ImagesToOFDWithImageMarkByFilePath(void *convertAgent, const char *srcFilePathArr, const char *outFilePath, const ImageInfo *markImageInfoStruct, const MarkPosition *markPositionStruct)
{
    return images_to_ofd(convertAgent, 0, NULL, srcFilePathArr, outFilePath, NULL, markImageInfoStruct, markPositionStruct);
}

/* {"0": first page's text, ...} of a stand-in document of either format. */
char *YH_GetFileText(void *convertAgent, const char *srcFilePath, int *textLen)
{
    long len;
    char *data = convertAgent ? read_file(srcFilePath, &len) : NULL, *text = NULL;
    if (data && is_doc(data, NULL))
        text = pages_json(data, textLen);
    free(data);
    return text;
}

/* The pages' text of a stand-in document, or {"0": the first line} of a text file ({} for binary). */
char *YH_GetOcrText(void *convertAgent, const char *srcFilePath, int *textLen)
{
    Doc j;
    long len, lineLen;
    char *data = convertAgent ? read_file(srcFilePath, &len) : NULL, *text = NULL;
    if (data && is_doc(data, NULL)) {
        text = pages_json(data, textLen);
    } else if (data) {
        doc_begin(&j, NULL);
        fputc('{', j.f);
        if ((lineLen = first_line(data, len)) >= 0) {
            fputs("\"0\":", j.f);
            put_json_str(j.f, data, lineLen);
        }
        fputc('}', j.f);
        text = json_end(&j, textLen);
    }
    free(data);
    return text;
}
