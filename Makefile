# Сборка всех программ и тестов; make test — сборка и все тесты (под mono, с X-дисплеем Xvfb).
OUT = tests/bin/Debug/net48

all: stubs/ptyshim.so
	dotnet build AllPrograms.slnx

stubs/ptyshim.so: stubs/ptyshim.c
	gcc -shared -fPIC -O2 -o $@ $< -ldl

# Итог решают результаты (results.xml): при выходе Mono может упасть, завершая формы, которые программы не освободили.
test: all
	rm -f $(OUT)/results.xml
	-MONO_IOMAP=all LD_PRELOAD=$(CURDIR)/stubs/ptyshim.so xvfb-run -a -s "-screen 0 1280x1024x24" \
		mono $(OUT)/xunit.console.exe $(OUT)/Tests.dll -noshadow -appdomains denied -parallel none -xml $(OUT)/results.xml
	@python3 -c "import sys, xml.etree.ElementTree as E; a=E.parse('$(OUT)/results.xml').getroot().find('assembly'); print('%s passed, %s failed, %s skipped' % (a.get('passed'), a.get('failed'), a.get('skipped'))); sys.exit(int(a.get('failed')) + int(a.get('errors')) > 0 or a.get('total') == '0')"

.PHONY: all test
