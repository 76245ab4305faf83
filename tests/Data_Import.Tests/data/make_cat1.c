/* Writes the Paradox test tables with Debian's pxlib (pxlib-dev), not with the reader under test:
 *   cat1.db          Login, Password, Level: 40 other users, then "elralin" with the stored password of "secret"
 *                    (AdvancedCryptolol.EncryptString("secret", "secret", false)), so that it stands in the second block.
 *   nologin/cat1.db  User, Pass: no Login or Password field.
 * Build and run: gcc make_cat1.c -lpx -o make_cat1 && ./make_cat1 */
#include <paradox.h>
#include <stdio.h>
#include <string.h>
#include <stdlib.h>
#include <sys/stat.h>

static void put(pxdoc_t *doc, pxfield_t *f, const char *a, const char *b, short level) {
	char rec[100];
	memset(rec, 0, sizeof(rec));
	PX_put_data_alpha(doc, rec, f[0].px_flen, (char *)a);
	PX_put_data_alpha(doc, rec + f[0].px_flen, f[1].px_flen, (char *)b);
	PX_put_data_short(doc, rec + f[0].px_flen + f[1].px_flen, 2, level);
	PX_put_record(doc, rec);
}

/* pxlib takes over the field array and frees it when the table is closed */
static pxfield_t *fields(const char *a, const char *b) {
	pxfield_t *f = malloc(3 * sizeof(pxfield_t));
	f[0].px_fname = strdup(a);       f[0].px_ftype = pxfAlpha; f[0].px_flen = 20; f[0].px_fdc = 0;
	f[1].px_fname = strdup(b);       f[1].px_ftype = pxfAlpha; f[1].px_flen = 64; f[1].px_fdc = 0;
	f[2].px_fname = strdup("Level"); f[2].px_ftype = pxfShort; f[2].px_flen = 2;  f[2].px_fdc = 0;
	return f;
}

static pxdoc_t *create(const char *name, pxfield_t *f) {
	pxdoc_t *doc = PX_new();
	remove(name);
	if (PX_create_file(doc, f, 3, name, pxfFileTypNonIndexDB) < 0) exit(1);
	return doc;
}

int main(void) {
	PX_boot();
	pxfield_t *f = fields("Login", "Password");
	pxdoc_t *doc = create("cat1.db", f);
	char user[20];
	for (int i = 0; i < 40; i++) {
		sprintf(user, "user%02d", i);
		put(doc, f, user, "x", 1);
	}
	put(doc, f, "elralin", "wjgI2m8oBDU13Yw8borVbQ==", 9);
	PX_close(doc);
	PX_delete(doc);

	mkdir("nologin", 0755);
	f = fields("User", "Pass");
	doc = create("nologin/cat1.db", f);
	put(doc, f, "elralin", "wjgI2m8oBDU13Yw8borVbQ==", 9);
	PX_close(doc);
	PX_delete(doc);
	PX_shutdown();
	return 0;
}
