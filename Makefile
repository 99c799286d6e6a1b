# Builds and tests the program, and starts it, under Mono with the stand-ins in stubs/ (see README.md).
STUBS = stubs/libuser32.so
ENV = MONO_IOMAP=all LD_LIBRARY_PATH=$(CURDIR)/stubs
XVFB = $(if $(DISPLAY),,xvfb-run -a)

test: $(STUBS)
	$(ENV) $(XVFB) dotnet test tests

run: $(STUBS)
	dotnet build src
	$(ENV) mono src/bin/Debug/net48/norriFen.exe

stubs/lib%.so: stubs/%.c
	gcc -shared -fPIC -o $@ $<

.PHONY: test run
