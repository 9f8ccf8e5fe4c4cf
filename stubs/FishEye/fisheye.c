/* Stand-in for the vendor dewarping library FishEye.dll, as 052 (FishEyeNativeMethods.cs, EptzDewarper.cs)
 * calls it: Fisheye_NewObj / Fisheye_Free hand out and release a dewarper, Fisheye_SetParameters gives it the
 * fisheye picture (size, circle centre and diameter, lens focal length, projection), Fisheye_Dewarp renders the
 * perspective view of a ceiling-mounted lens and Fisheye_Wall_Dewarp that of a wall-mounted one.
 * Lens model: a ray theta degrees off the optical axis lands r = f * theta from the centre (equidistant,
 * projection 0) or r = 2f * tan(theta / 2) (stereographic, projection 1); the image circle spans 180 degrees, so
 * f follows from the diameter unless a focal length in pixels is given.
 * Ceiling: pan is the azimuth round the axis, tilt the angle off the axis (negative: the opposite side), pan 0
 * tilt 0 looks straight along the axis. Wall: pan turns the view left/right, tilt up/down from the axis.
 * The view's horizontal angle is 60 degrees / zoom. Pictures are 32-bit BGRA rows from the top, stride width * 4,
 * as 052's decoder hands them; the output header is filled in (32 bits, the output size, its byte count).
 * Mono reaches it through the dllmap in bin/Peldatro.BDSeries.dll.config. */
#include <math.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>

#pragma pack(push, 1)
typedef struct {
    int32_t biSize, biWidth, biHeight;
    int16_t biPlanes, biBitCount;
    int32_t biCompression, biSizeImage, biXPelsPerMeter, biYPelsPerMeter, biClrUsed, biClrImportant;
} BITMAPINFOHEADER;
#pragma pack(pop)

typedef struct {
    int used;
    int width, height;      /* the fisheye picture the parameters describe */
    double cx, cy, radius;  /* image circle in that picture */
    double focal;           /* pixels */
    int projection, rotation;
} dewarper;

#define MAX_OBJECTS 64
static dewarper objects[MAX_OBJECTS];
static pthread_mutex_t objects_lock = PTHREAD_MUTEX_INITIALIZER;

static dewarper *get(int handle)
{
    if (handle < 0 || handle >= MAX_OBJECTS || !objects[handle].used)
        return NULL;
    return &objects[handle];
}

int Fisheye_NewObj(void)
{
    int handle = -1;
    pthread_mutex_lock(&objects_lock);
    for (int i = 0; i < MAX_OBJECTS; i++)
        if (!objects[i].used) {
            memset(&objects[i], 0, sizeof(dewarper));
            objects[i].used = 1;
            handle = i;
            break;
        }
    pthread_mutex_unlock(&objects_lock);
    return handle;
}

int Fisheye_Free(int handle)
{
    pthread_mutex_lock(&objects_lock);
    dewarper *d = get(handle);
    if (d)
        d->used = 0;
    pthread_mutex_unlock(&objects_lock);
    return d ? 0 : -1;
}

int Fisheye_SetParameters(int handle, int view_w, int view_h, int cx, int cy, int diameter, float focalLength,
                          int projection, int rotation, BITMAPINFOHEADER *input_header)
{
    dewarper *d = get(handle);
    if (!d || view_w <= 0 || view_h <= 0)
        return -1;
    d->width = view_w;
    d->height = view_h;
    d->cx = cx;
    d->cy = cy;
    d->radius = (diameter > 0 ? diameter : (view_w < view_h ? view_w : view_h)) / 2.0;
    d->projection = projection;
    d->rotation = rotation;
    /* the circle's edge is 90 degrees off the axis */
    d->focal = focalLength > 0 ? focalLength
             : projection == 1 ? d->radius / (2.0 * tan(M_PI / 4.0)) : d->radius / (M_PI / 2.0);
    (void)input_header;
    return 0;
}

static void cross(const double a[3], const double b[3], double out[3])
{
    out[0] = a[1] * b[2] - a[2] * b[1];
    out[1] = a[2] * b[0] - a[0] * b[2];
    out[2] = a[0] * b[1] - a[1] * b[0];
}

/* Renders the view whose forward and down directions (in the lens frame: x right, y down, z along the axis)
 * are given, sampling the fisheye picture bilinearly; rays outside the image circle are black. */
static int render(dewarper *d, const double fwd[3], const double down[3], float zoom,
                  BITMAPINFOHEADER *in_hdr, const uint8_t *in, BITMAPINFOHEADER *out_hdr, uint8_t *out,
                  int out_w, int out_h)
{
    if (!in || !out || out_w <= 0 || out_h <= 0)
        return -1;
    int in_w = in_hdr && in_hdr->biWidth > 0 ? in_hdr->biWidth : d->width;
    int in_h = in_hdr && in_hdr->biHeight != 0 ? abs(in_hdr->biHeight) : d->height;
    /* the parameters may describe the picture at another size than the frame's */
    double sx = (double)in_w / d->width, sy = (double)in_h / d->height;
    double cx = d->cx * sx, cy = d->cy * sy, radius = d->radius * sx, focal = d->focal * sx;

    if (zoom <= 0)
        zoom = 1;
    double hfov = (60.0 / zoom) * M_PI / 180.0;
    double fv = (out_w / 2.0) / tan(hfov / 2.0);
    double right[3];
    cross(down, fwd, right);

    for (int v = 0; v < out_h; v++) {
        uint8_t *row = out + (size_t)v * out_w * 4;
        for (int u = 0; u < out_w; u++) {
            double x = u + 0.5 - out_w / 2.0, y = v + 0.5 - out_h / 2.0;
            double w[3];
            for (int k = 0; k < 3; k++)
                w[k] = x * right[k] + y * down[k] + fv * fwd[k];
            double len = sqrt(w[0] * w[0] + w[1] * w[1] + w[2] * w[2]);
            double theta = acos(w[2] / len);
            double psi = atan2(w[1], w[0]) + d->rotation * M_PI / 180.0;
            double r = d->projection == 1 ? 2.0 * focal * tan(theta / 2.0) : focal * theta;
            uint8_t *px = row + (size_t)u * 4;
            double fx = cx + r * cos(psi) - 0.5, fy = cy + r * sin(psi) - 0.5;
            int x0 = (int)floor(fx), y0 = (int)floor(fy);
            if (theta > M_PI / 2.0 || r > radius || x0 < 0 || y0 < 0 || x0 + 1 >= in_w || y0 + 1 >= in_h) {
                px[0] = px[1] = px[2] = 0;
                px[3] = 255;
                continue;
            }
            double ax = fx - x0, ay = fy - y0;
            const uint8_t *p00 = in + ((size_t)y0 * in_w + x0) * 4, *p01 = p00 + 4;
            const uint8_t *p10 = p00 + (size_t)in_w * 4, *p11 = p10 + 4;
            for (int c = 0; c < 4; c++) {
                double top = p00[c] + (p01[c] - p00[c]) * ax, bottom = p10[c] + (p11[c] - p10[c]) * ax;
                px[c] = (uint8_t)(top + (bottom - top) * ay + 0.5);
            }
        }
    }
    if (out_hdr) {
        memset(out_hdr, 0, sizeof(BITMAPINFOHEADER));
        out_hdr->biSize = sizeof(BITMAPINFOHEADER);
        out_hdr->biWidth = out_w;
        out_hdr->biHeight = out_h;
        out_hdr->biPlanes = 1;
        out_hdr->biBitCount = 32;
        out_hdr->biSizeImage = out_w * out_h * 4;
    }
    return 0;
}

int Fisheye_Dewarp(int handle, int pan, int tilt, float zoom, BITMAPINFOHEADER *input_header, uint8_t *input_bmp,
                   BITMAPINFOHEADER *output_header, uint8_t *output, int out_imgW, int out_imgH)
{
    dewarper *d = get(handle);
    if (!d || d->width <= 0)
        return -1;
    double phi = pan * M_PI / 180.0, theta0 = tilt * M_PI / 180.0;
    /* looking theta0 off the axis towards azimuth phi; the view's top points away from the axis */
    double fwd[3] = { sin(theta0) * cos(phi), sin(theta0) * sin(phi), cos(theta0) };
    double down[3] = { -cos(theta0) * cos(phi), -cos(theta0) * sin(phi), sin(theta0) };
    return render(d, fwd, down, zoom, input_header, input_bmp, output_header, output, out_imgW, out_imgH);
}

int Fisheye_Wall_Dewarp(int handle, int longtitude, int latitude, float zoom, BITMAPINFOHEADER *input_header,
                        uint8_t *input_bmp, BITMAPINFOHEADER *output_header, uint8_t *output, int dstWidth, int dstHeight)
{
    dewarper *d = get(handle);
    if (!d || d->width <= 0)
        return -1;
    double lon = longtitude * M_PI / 180.0, lat = latitude * M_PI / 180.0;
    double fwd[3] = { cos(lat) * sin(lon), -sin(lat), cos(lat) * cos(lon) };
    double down[3] = { sin(lat) * sin(lon), cos(lat), sin(lat) * cos(lon) };
    return render(d, fwd, down, zoom, input_header, input_bmp, output_header, output, dstWidth, dstHeight);
}
