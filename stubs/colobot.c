/*
 * Stand-in for the game, which is a host program and not rebuilt here. It only holds the game's
 * values at the fixed addresses of ColobotTappingBase.STATIC_MEMORY_ADDRESSES, so that Colobot
 * Modder can tap, read and write them. Built to stubs/colobot so that its process is named colobot.
 *
 * Usage: colobot [speed [build_enabled [research_enabled [research_complete]]]]
 * (defaults 1.0 and 0; words may be given in hex as 0x...). It prints all four values at start
 * and again whenever one changes, and runs until it is stopped.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <unistd.h>

#define GAME_SPEED_MULTIPLIER 14959772u
#define BUILD_ENABLED 5579300u
#define RESEARCH_ENABLED 5579316u
#define RESEARCH_COMPLETE 5579324u

static void *map_page(uintptr_t address)
{
    uintptr_t page = address & ~(uintptr_t)4095;
    void *p = mmap((void *)page, 4096, PROT_READ | PROT_WRITE,
                   MAP_PRIVATE | MAP_ANONYMOUS | MAP_FIXED_NOREPLACE, -1, 0);
    if (p != (void *)page) {
        perror("colobot: mmap");
        exit(1);
    }
    return p;
}

int main(int argc, char **argv)
{
    map_page(GAME_SPEED_MULTIPLIER);
    map_page(BUILD_ENABLED);
    volatile float *speed = (float *)(uintptr_t)GAME_SPEED_MULTIPLIER;
    volatile uint32_t *build = (uint32_t *)(uintptr_t)BUILD_ENABLED;
    volatile uint32_t *enabled = (uint32_t *)(uintptr_t)RESEARCH_ENABLED;
    volatile uint32_t *complete = (uint32_t *)(uintptr_t)RESEARCH_COMPLETE;

    *speed = argc > 1 ? strtof(argv[1], NULL) : 1.0f;
    *build = argc > 2 ? strtoul(argv[2], NULL, 0) : 0;
    *enabled = argc > 3 ? strtoul(argv[3], NULL, 0) : 0;
    *complete = argc > 4 ? strtoul(argv[4], NULL, 0) : 0;

    float last_speed = 0;
    uint32_t last[3] = {0};
    for (int first = 1;; first = 0) {
        if (first || *speed != last_speed || *build != last[0] || *enabled != last[1] ||
            *complete != last[2]) {
            last_speed = *speed;
            last[0] = *build;
            last[1] = *enabled;
            last[2] = *complete;
            printf("speed=%.2f build=0x%08x research_enabled=0x%08x research_complete=0x%08x\n",
                   last_speed, last[0], last[1], last[2]);
            fflush(stdout);
        }
        usleep(20000);
    }
}
