/* Stand-in for the maker's mappano library: ignores the encrypted stitch string and builds a plain fisheye-to-sphere patch (one quarter of longitude per lens) for the lens index given. */
#include <math.h>
#include <stdlib.h>
#include <string.h>

#define LENSES 4
#define COLS 24          /* cells across a patch's longitude span */
#define ROWS 48          /* cells from the south pole to the north pole */
#define OVERLAP 10.0     /* degrees each patch reaches into its neighbours, blended by the weight in uv.z */
#define HALF_FOV 100.0   /* equidistant fisheye lens of 200 degrees */
#define RADIUS 100.0f    /* the same sphere as MakePano's stitched mesh */

static const double DEG = 3.14159265358979323846 / 180.0;
static double *lon, *lat;          /* last generated grid, degrees: lon in MakePano's [0,360) frame, lat in [0,180] from the south pole */
static float *uvw;                 /* u, v, blend weight per vertex */
static int *tri, nv, nt;

int GenerateMeshByEncryptStringWin(int pilotType, int cameraIndex, const char *encryptStr, float fovAdd, float aspect, int *vCount, int *tCount) {
    (void)pilotType; (void)encryptStr; (void)fovAdd;   /* the maker's encrypted parameters are not used */
    if (vCount) *vCount = 0;
    if (tCount) *tCount = 0;
    if (cameraIndex < 0 || cameraIndex >= LENSES) return -1;
    int w = COLS + 1, n = w * (ROWS + 1), m = COLS * ROWS * 6;
    double *lo = malloc(sizeof *lo * n), *la = malloc(sizeof *la * n); float *t = malloc(sizeof *t * 3 * n); int *tr = malloc(sizeof *tr * m);
    if (!lo || !la || !t || !tr) { free(lo); free(la); free(t); free(tr); return -2; }
    double span = 360.0 / LENSES, l0 = cameraIndex * span - OVERLAP, l1 = (cameraIndex + 1) * span + OVERLAP, c = (cameraIndex + 0.5) * span;
    double ru = 0.5, rv = 0.5;   /* the fisheye circle fills the shorter side of the lens texture */
    if (aspect > 0 && aspect < 1) ru = 0.5 * aspect; else if (aspect > 1) rv = 0.5 / aspect;
    for (int i = 0; i <= ROWS; i++)
        for (int j = 0; j <= COLS; j++) {
            int k = i * w + j;
            lo[k] = l0 + (l1 - l0) * j / COLS; la[k] = 180.0 * i / ROWS;
            double dl = (lo[k] - c) * DEG, ph = (la[k] - 90.0) * DEG;
            double f = cos(ph) * cos(dl), r = cos(ph) * sin(dl), up = sin(ph);
            double th = acos(f > 1 ? 1 : f < -1 ? -1 : f), ps = atan2(up, r), rn = th / (HALF_FOV * DEG);
            double edge = fmin(lo[k] - l0, l1 - lo[k]);          /* degrees inside the patch's outer edge */
            double wgt = edge / (2 * OVERLAP);
            t[3 * k] = (float)(0.5 + ru * rn * cos(ps));
            t[3 * k + 1] = (float)(0.5 + rv * rn * sin(ps));
            t[3 * k + 2] = (float)(wgt < 0 ? 0 : wgt > 1 ? 1 : wgt);
        }
    for (int i = 0, q = 0; i < ROWS; i++)
        for (int j = 0; j < COLS; j++, q += 6) {   /* same winding as MakePano's stitched mesh */
            int a = i * w + j;
            tr[q] = a; tr[q + 1] = a + w; tr[q + 2] = a + w + 1; tr[q + 3] = a; tr[q + 4] = a + w + 1; tr[q + 5] = a + 1;
        }
    free(lon); free(lat); free(uvw); free(tri);
    lon = lo; lat = la; uvw = t; tri = tr; nv = n; nt = m;
    if (vCount) *vCount = nv;
    if (tCount) *tCount = nt;
    return 0;
}

static void copy_common(float *uvs, int *triangles) {
    if (uvs) memcpy(uvs, uvw, sizeof(float) * 3 * nv);
    if (triangles) memcpy(triangles, tri, sizeof(int) * nt);
}

/* flat layout: x = longitude in degrees [0,360], y = degrees from the south pole [0,180], z = 0 (MakePano's plane mesh) */
void CopyMeshData(float *vertices, float *uvs, int *triangles) {
    if (!nv) return;
    if (vertices) for (int k = 0; k < nv; k++) { vertices[3 * k] = (float)lon[k]; vertices[3 * k + 1] = (float)lat[k]; vertices[3 * k + 2] = 0; }
    copy_common(uvs, triangles);
}

/* sphere layout: the same mapping from (longitude, latitude) to a radius-100 sphere as MakePano's stitched sphere */
void CopyMeshDataSphere(float *vertices, float *uvs, int *triangles) {
    if (!nv) return;
    if (vertices) for (int k = 0; k < nv; k++) {
        double lo = lon[k] * DEG + 3.14159265358979323846, la = lat[k] * DEG - 3.14159265358979323846 / 2, t = cos(la) * RADIUS;
        vertices[3 * k] = (float)(sin(lo) * t); vertices[3 * k + 1] = (float)(sin(la) * RADIUS); vertices[3 * k + 2] = (float)(cos(lo) * t);
    }
    copy_common(uvs, triangles);
}
