# TorvoRo: build, test and run (fastcgi-mono-server4 behind nginx, both on loopback).
PORT ?= 8080
FCGI_PORT ?= $(shell expr $(PORT) + 1)
ROOT := $(CURDIR)
RUNDIR := /tmp/torvoro-$(PORT)
NATIVE := src/bin/libCoordSystemCore.so

.PHONY: all build test run clean

all: build

$(NATIVE): $(wildcard stubs/CoordSystemCore/*.cpp)
	mkdir -p src/bin
	g++ -std=c++17 -O2 -shared -fPIC -o $@ $^ -lproj

build: $(NATIVE)
	dotnet build src/TorvoRo.csproj

test: build
	LD_LIBRARY_PATH=$(ROOT)/src/bin dotnet test tests/TorvoRo.Tests/TorvoRo.Tests.csproj

run: build
	mkdir -p $(RUNDIR)
	sed -e 's|@PORT@|$(PORT)|; s|@FCGI_PORT@|$(FCGI_PORT)|; s|@RUNDIR@|$(RUNDIR)|g; s|@ROOT@|$(ROOT)|g' host/nginx.conf > $(RUNDIR)/nginx.conf
	LD_LIBRARY_PATH=$(ROOT)/src/bin fastcgi-mono-server4 /applications=/:$(ROOT)/src /socket=tcp:127.0.0.1:$(FCGI_PORT) & \
	FCGI=$$!; trap 'kill $$FCGI 2>/dev/null' EXIT INT TERM; \
	echo "TorvoRo: http://127.0.0.1:$(PORT)/TorvoRo.asmx (Ctrl-C kończy)"; \
	nginx -p $(RUNDIR) -c $(RUNDIR)/nginx.conf

clean:
	rm -rf src/bin src/obj stubs/IOSRCommon/bin stubs/IOSRCommon/obj tests/TorvoRo.Tests/obj testbin
