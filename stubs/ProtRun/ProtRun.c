/* Stand-in for the licence library ProtRun.dll (a licence server) and for kernel32's LoadLibrary, as
   called through DllImport by Jalnora.SELDAZO.Common.HelperPol. It always refuses: no check starts,
   no handle is given, no copies and no days remain, the period is long over, and the last error
   says that there is no licence. Built by gcc into libProtRun.so at build time (see ProtRun.targets). */
#include <stdint.h>
#include <stddef.h>

#define NO_LICENCE_CODE 1
static const char NO_LICENCE_TEXT[] = "No licence: the licence library stand-in refuses every check.";

/* StartProtBatch(int prod, int ver): 0 = not started. */
int StartProtBatch(int prod, int ver) { (void)prod; (void)ver; return 0; }

/* StartProtBatch6(byte prod, byte ver, byte runLevel, out byte handler): 0 = not started, no handle. */
int StartProtBatch6(uint8_t prod, uint8_t ver, uint8_t runLevel, uint8_t *handler)
{
    (void)prod; (void)ver; (void)runLevel;
    if (handler) *handler = 0;
    return 0;
}

int GetCurrentCopies(void) { return 0; }
int GetRemainDays(void) { return 0; }

/* EndProt() and EndProt(int, int): nothing was started, nothing to end. */
int EndProt(int prod, int ver) { (void)prod; (void)ver; return 0; }
int EndProt4(uint8_t handler) { (void)handler; return 0; }

/* The licence period: starts on 1 January of year 1 and lasts zero days, so it is always over. */
void GetStartDate2(uint8_t handler, uint8_t *day, uint8_t *month, int32_t *year)
{
    (void)handler;
    if (day) *day = 1;
    if (month) *month = 1;
    if (year) *year = 1;
}
int GetTotalDays2(uint8_t handler) { (void)handler; return 0; }

int GetLastErrorCode(void) { return NO_LICENCE_CODE; }
const char *GetLastErrorText(void) { return NO_LICENCE_TEXT; }

/* kernel32 LoadLibrary (mapped here by the assembly's .dll.config): the library is not loaded, NULL. */
void *LoadLibrary(const void *fileName) { (void)fileName; return NULL; }
void *LoadLibraryA(const char *fileName) { (void)fileName; return NULL; }
void *LoadLibraryW(const uint16_t *fileName) { (void)fileName; return NULL; }
