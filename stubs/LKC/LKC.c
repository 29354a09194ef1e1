/*
 * Stand-in for the licence key check libraries LKC.dll and LKC2.dll, which can't be had here.
 * It exports their entry points and always answers that no licence key is registered: every
 * check, start, validation and registration is refused, so nothing passes the licence check.
 */
#include <stddef.h>
#include <stdint.h>

#define LKC_ERROR (1000 * 2)
#define LKC_E_NO_REGISTERED_KEY (LKC_ERROR + 4)
#define LKC_E_KEY_INVALID (LKC_ERROR + 5)

int LKC_Check(void) { return LKC_E_NO_REGISTERED_KEY; }

int LKC_Start(void) { return LKC_E_NO_REGISTERED_KEY; }

int LKC_Validate(const uint16_t *szKey, int *piLicenses, uint16_t *pcType)
{
    (void)szKey; (void)piLicenses; (void)pcType;
    return LKC_E_KEY_INVALID;
}

int LKC_ValidateEx(const uint16_t *szKey, int *piLicenses, uint16_t *pcType, uint16_t *productType)
{
    (void)szKey; (void)piLicenses; (void)pcType; (void)productType;
    return LKC_E_KEY_INVALID;
}

void LKC_Initiate(char programMode) { (void)programMode; }

void LKC_Format(int **ppiLength)
{
    if (ppiLength != NULL)
        *ppiLength = NULL;
}

int LKC_Register(const uint16_t *szKey)
{
    (void)szKey;
    return LKC_E_KEY_INVALID;
}

int LKC_UnRegister(void) { return LKC_E_NO_REGISTERED_KEY; }

int LKC_GetKeyString(uint16_t *szKey)
{
    if (szKey != NULL)
        szKey[0] = 0;
    return LKC_E_NO_REGISTERED_KEY;
}
