# Builds and tests the program, and starts it, under Mono (see README.md).
ENV = MONO_IOMAP=all
XVFB = $(if $(DISPLAY),,xvfb-run -a)

test:
	$(ENV) $(XVFB) dotnet test tests

run:
	dotnet build src
	$(ENV) mono src/bin/Debug/net48/norriFen.exe

.PHONY: test run
