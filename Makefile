# Builds the setup library and the stand-ins in stubs/; `make test` runs the tests on a fresh registry.
DLL = src/bin/Debug/DalnoRa.dll
KERNEL32 = src/bin/Debug/libkernel32.so
MSI = stubs/msi/bin/Msi.exe

all: $(DLL) $(KERNEL32) $(MSI)

$(DLL): src/*.cs src/*.resx src/DalnoRa.csproj
	xbuild /nologo /verbosity:minimal src/DalnoRa.csproj

$(KERNEL32): stubs/kernel32/profile.c
	mkdir -p $(dir $@)
	gcc -shared -fPIC -O2 -Wall -o $@ $<

$(MSI): stubs/msi/Msi.cs
	mkdir -p $(dir $@)
	mcs -nologo -out:$@ -r:System.Configuration.Install.dll $<

test: all
	MONO_REGISTRY_PATH=$$(mktemp -d) xvfb-run -a dotnet test tests/DalnoRa.Tests.csproj

.PHONY: all test
