/* Host stand-in: the Windows CE coredll calls that the program makes (sound, notification LED,
 * window lookup, gradient fill). It reports on stderr what the device would do. There is one
 * LED, no other window of the program, and GradientFill draws nothing. */
#include <stdio.h>
#include <stdint.h>
#include <string.h>

#define SND_MEMORY 0x0004

int PlaySound(const void *sound, void *module, int flags)
{
    if (sound == NULL)
        return 0;
    if (flags & SND_MEMORY) {
        const unsigned char *b = sound;
        uint32_t len = 0;
        if (memcmp(b, "RIFF", 4) == 0)
            len = (b[4] | b[5] << 8 | b[6] << 16 | (uint32_t)b[7] << 24) + 8;
        fprintf(stderr, "coredll: PlaySound %u bytes\n", len);
    } else {
        fprintf(stderr, "coredll: PlaySound file %s\n", (const char *)sound);
    }
    return 1;
}

void MessageBeep(int type)
{
    fprintf(stderr, "coredll: MessageBeep 0x%x\n", type);
}

int NLedGetDeviceInfo(uint32_t id, void *output)
{
    if (id != 0)
        return 0;
    *(uint32_t *)output = 1;
    return 1;
}

int NLedSetDevice(uint32_t id, void *input)
{
    const uint32_t *info = input;
    if (id != 2)
        return 0;
    fprintf(stderr, "coredll: LED %u %s\n", info[0], info[1] == 0 ? "off" : info[1] == 1 ? "on" : "blink");
    return 1;
}

uint32_t FindWindow(const char *className, const char *windowName)
{
    return 0;
}

int SetForegroundWindow(uint32_t hwnd)
{
    return 0;
}

uint32_t ShowWindow(uint32_t hwnd, int cmd)
{
    return 0;
}

uint32_t GetWindowPlacement(uint32_t hwnd, void *placement)
{
    return 0;
}

int GradientFill(void *hdc, void *vertex, uint32_t nVertex, void *mesh, uint32_t nMesh, uint32_t mode)
{
    return 1;
}
