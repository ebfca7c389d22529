/* Stand-in for the 360 payment SDK (360Lysdk64.dll): billing is not rebuilt; it never reports a payment.
 * SDK360_Pay hands back an order with a made-up QR text and never calls the status callback.
 * Layouts match src/Utils/My360Util.cs (Pack = 1, UTF-16 ByValTStr fields, SizeConst chars each).
 * x64 has one calling convention, so the export names come out undecorated without a .def file.
 * Build: x86_64-w64-mingw32-gcc -shared -s -static-libgcc -O2 -o 360Lysdk64.dll 360Lysdk64.c */
#include <windows.h>
#include <stdint.h>
#include <string.h>

_Static_assert(sizeof(wchar_t) == 2, "wchar_t must be UTF-16");

#pragma pack(push, 1)
typedef struct {
    uint32_t dwSize;
    wchar_t wszAppId[128];
    uint64_t u64Qid;
} EnvInfo;

typedef struct {
    uint32_t dwSize;
    wchar_t wszOrderId[40];
    uint32_t dwAmount;
    int64_t tOrderCreateTime;
    wchar_t wszUserId[40];
    wchar_t wszProductId[40];
    wchar_t wszProductDescription[400];
    wchar_t wszAttach[128];
    uint32_t dwDeductionType;
    uint32_t dwDeductionAmount;
    uint32_t dwDeductionPeriod;
    int64_t tFirstDeductionTime;
    wchar_t wszContractNotify[1024];
} OderRequest;

typedef struct {
    uint32_t dwSize;
    uint32_t dwTicket;
    uint32_t nErrno;
    wchar_t wszMsg[128];
    wchar_t wszQrCode[2048];
    uint32_t dwAmount;
    int64_t tExpireTime;
    uint32_t dwLive;
    wchar_t wszTraceId[33];
} OderResponse2;
#pragma pack(pop)

/* What Marshal.SizeOf gives for the C# declarations. */
_Static_assert(sizeof(EnvInfo) == 268, "EnvInfo size");
_Static_assert(sizeof(OderRequest) == 3380, "OderRequest size");
_Static_assert(sizeof(OderResponse2) == 4446, "OderResponse2 size");

typedef void (__stdcall *SDK360_PAYSTATUS_CALLBACK)(uint32_t dwTicket, int32_t iOderStatus, int32_t iPayChanel);

static volatile LONG g_ticket;

/* Appends src (at most srcMax chars) to dst[*pos], keeping room for the terminator. */
static void put(wchar_t *dst, size_t cap, size_t *pos, const wchar_t *src, size_t srcMax)
{
    for (size_t i = 0; i < srcMax && src[i] && *pos + 1 < cap; i++)
        dst[(*pos)++] = src[i];
    dst[*pos] = 0;
}

static void putNum(wchar_t *dst, size_t cap, size_t *pos, uint32_t n)
{
    wchar_t tmp[11];
    int i = 10;
    tmp[i] = 0;
    do { tmp[--i] = (wchar_t)(L'0' + n % 10); n /= 10; } while (n);
    put(dst, cap, pos, tmp + i, 10);
}

static int64_t unixNow(void)
{
    FILETIME ft;
    GetSystemTimeAsFileTime(&ft);
    uint64_t t = ((uint64_t)ft.dwHighDateTime << 32) | ft.dwLowDateTime;
    return (int64_t)(t / 10000000ULL) - 11644473600LL;
}

__declspec(dllexport) int __stdcall SDK360_Init(EnvInfo *pEnvInfo)
{
    (void)pEnvInfo;
    return 0;
}

__declspec(dllexport) int __stdcall SDK360_UnInit(void)
{
    return 0;
}

__declspec(dllexport) uint32_t __stdcall SDK360_Pay(OderRequest *req, OderResponse2 *resp, SDK360_PAYSTATUS_CALLBACK fn)
{
    (void)fn; /* no payment ever happens, so no status is ever reported */
    uint32_t ticket = (uint32_t)InterlockedIncrement(&g_ticket);
    if (!resp)
        return ticket;
    memset(resp, 0, sizeof *resp);
    resp->dwSize = sizeof *resp;
    resp->dwTicket = ticket;
    resp->nErrno = 0;
    size_t pos = 0;
    put(resp->wszMsg, 128, &pos, L"ok", 2);
    resp->dwAmount = req ? req->dwAmount : 0;
    pos = 0;
    put(resp->wszQrCode, 2048, &pos, L"standin-pay:order=", 18);
    if (req)
        put(resp->wszQrCode, 2048, &pos, req->wszOrderId, 40);
    put(resp->wszQrCode, 2048, &pos, L"&amount=", 8);
    putNum(resp->wszQrCode, 2048, &pos, resp->dwAmount);
    resp->tExpireTime = unixNow() + 15 * 60;
    resp->dwLive = 0;
    resp->wszTraceId[0] = 0;
    return ticket;
}
