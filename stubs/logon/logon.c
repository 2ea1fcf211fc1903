/* Stand-in for Windows' sign-in service: advapi32's LogonUser and kernel32's CloseHandle, built into
   libadvapi32.so and libkernel32.so for Mono. A logon succeeds when "DOMAIN\USER password" stands in the
   accounts file named by LOGON_ACCOUNTS (names without regard to case, the password exactly); else it
   fails with errno 1326, Windows' ERROR_LOGON_FAILURE, which Mono reads as the last error. */
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define ERROR_LOGON_FAILURE 1326

int LogonUser(const char *user, const char *domain, const char *password, int type, int provider, void **token)
{
    char line[512], account[512];
    const char *path = getenv("LOGON_ACCOUNTS");
    FILE *accounts = path ? fopen(path, "r") : NULL;

    *token = NULL;
    snprintf(account, sizeof account, "%s\\%s", domain, user);
    while (accounts && !*token && fgets(line, sizeof line, accounts))
    {
        char *secret = strchr(line, ' ');
        if (line[0] == '#' || !secret) continue;
        *secret++ = '\0';
        secret[strcspn(secret, "\r\n")] = '\0';
        if (strcasecmp(line, account) == 0 && strcmp(secret, password) == 0) *token = malloc(1);
    }
    if (accounts) fclose(accounts);
    errno = *token ? 0 : ERROR_LOGON_FAILURE;
    return *token != NULL;
}

int CloseHandle(void *handle)
{
    free(handle);
    return 1;
}
