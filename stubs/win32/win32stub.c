/*
 * Stand-in for the Windows API (user32.dll, kernel32.dll) under Mono on Linux.
 * App.config maps both DLL names to this library. It only answers: no hook is
 * installed, no window is moved and no system menu exists to change.
 */
#include <stdint.h>
#include <string.h>

typedef struct { int32_t left, top, right, bottom; } RECT;

/* user32.dll: MsgBoxEx */
intptr_t GetWindowLong(intptr_t hwnd, int32_t index) { return 0; }
intptr_t SetWindowsHookEx(int32_t id, void *proc, intptr_t instance, intptr_t thread) { return 0; }
int32_t UnhookWindowsHookEx(intptr_t hook) { return 1; }
intptr_t CallNextHookEx(intptr_t hook, int32_t code, intptr_t wparam, intptr_t lparam) { return 0; }
int32_t SetWindowPos(intptr_t hwnd, int32_t after, int32_t x, int32_t y, int32_t cx, int32_t cy, uint32_t flags) { return 1; }
int32_t GetWindowRect(intptr_t hwnd, RECT *rect) { memset(rect, 0, sizeof(*rect)); return 0; }

/* user32.dll: FormMain's close button */
intptr_t GetSystemMenu(intptr_t hwnd, int32_t revert) { return 0; }
int32_t DrawMenuBar(intptr_t hwnd) { return 1; }
int32_t RemoveMenu(intptr_t menu, uint32_t position, uint32_t flags) { return 1; }

/* kernel32.dll: MsgBoxEx */
intptr_t GetCurrentThreadId(void) { return 0; }
