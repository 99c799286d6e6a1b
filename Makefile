# Builds and tests the program, and starts it, under Mono with the stand-ins in stubs/ (see README.md).
STUBS = stubs/libuser32.so stubs/libttyshim.so
ENV = MONO_IOMAP=all LD_LIBRARY_PATH=$(CURDIR)/stubs LD_PRELOAD=$(CURDIR)/stubs/libttyshim.so PATH=$(CURDIR)/stubs:$$PATH
XVFB = $(if $(DISPLAY),,xvfb-run -a)

test: $(STUBS)
	$(ENV) $(XVFB) dotnet test tests

run: $(STUBS)
	dotnet build src
	grep -qs '^sdk_path=' appconf.txt || echo 'sdk_path=$(CURDIR)/stubs/xc32' >> appconf.txt
	$(ENV) mono src/bin/Debug/net48/norriFen.exe

stubs/lib%.so: stubs/%.c
	gcc -shared -fPIC -o $@ $< -ldl

.PHONY: test run
