/* A plain stand-in for Windows' input system, so that the keyboard logic runs where user32 is
 * missing: SendInput and GetAsyncKeyState over one key state, as Windows keeps it. */
#include <stdint.h>

#define INPUT_KEYBOARD 1
#define KEYEVENTF_KEYUP 2

typedef struct { int32_t dx, dy; uint32_t mouseData, dwFlags, time; uintptr_t dwExtraInfo; } MOUSEINPUT;
typedef struct { uint16_t wVk, wScan; uint32_t dwFlags, time; uintptr_t dwExtraInfo; } KEYBDINPUT;
typedef struct { uint32_t type; union { MOUSEINPUT mi; KEYBDINPUT ki; } u; } INPUT;

static unsigned char down[256], pressed[256];

/* Fails, taking nothing, when cbSize is not sizeof(INPUT); else takes each event in turn. */
uint32_t SendInput(uint32_t cInputs, INPUT *pInputs, int cbSize)
{
    if (cbSize != (int)sizeof(INPUT))
        return 0;
    for (uint32_t i = 0; i < cInputs; i++) {
        if (pInputs[i].type != INPUT_KEYBOARD)
            continue;
        unsigned char vk = (unsigned char)pInputs[i].u.ki.wVk;
        down[vk] = !(pInputs[i].u.ki.dwFlags & KEYEVENTF_KEYUP);
        pressed[vk] |= down[vk];
    }
    return cInputs;
}

/* The high bit while the key is down, the low bit if it was pressed since the last call. */
int16_t GetAsyncKeyState(int vKey)
{
    unsigned char vk = (unsigned char)vKey;
    int16_t state = (int16_t)((down[vk] ? 0x8000 : 0) | pressed[vk]);
    pressed[vk] = 0;
    return state;
}
