#!/usr/bin/env python3
"""Holds out of the build every file that does not compile, until the build passes.

Run from the repository's root: python3 tools/holdout.py
Builds App/, puts each file with a compile error into its held-out list (heldout/*.txt) with
a short reason drawn from its first error, and builds again until no error is left.
With --retry it first brings every held-out file back, to see what compiles now.
"""
import os, re, subprocess, sys
from collections import OrderedDict

ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
HELD = os.path.join(ROOT, 'heldout')
ERR = re.compile(r'^(?P<path>/[^(]+\.cs)\(\d+,\d+\): error (?P<code>CS\d+): (?P<msg>.*?)(?: \[[^\]]*\])?$')

def list_for(rel):
    """The held-out list a file belongs in: per part, part 002 split by folder or by name."""
    p = rel.split('/')
    if p[0] != '002_Cantabile':
        return p[0][:3] + '.txt'
    sub = p[2:]
    if len(sub) > 1:
        if sub[0] == 'Cantabile' and len(sub) > 2 and sub[1] == 'Dialogs':
            return '002-Cantabile-Dialogs.txt'
        return '002-%s.txt' % ('Cantabile' if sub[0] == 'Cantabile' else 'other')
    c = sub[0][0].upper()
    for rng in ('AB', 'CD', 'EFGH', 'IJKLM', 'NOP', 'QRS', 'TUVWXYZ'):
        if c in rng:
            return '002-global-%s-%s.txt' % (rng[0].lower(), rng[-1].lower())
    return '002-global-0-9.txt'

def reason(code, msg):
    m = re.search(r"type or namespace name '([^']+)'", msg)
    if m:
        return 'needs ' + m.group(1)
    m = re.search(r"already contains a definition for '([^']+)'", msg)
    if m:
        return 'repeat: ' + m.group(1) + ' is defined in another file'
    return code + ' ' + msg[:90]

def load():
    lists = {}
    for f in sorted(os.listdir(HELD)):
        if f.endswith('.txt'):
            d = OrderedDict()
            for line in open(os.path.join(HELD, f)):
                if line.strip():
                    path, _, why = line.partition('#')
                    d[path.strip()] = why.strip()
            lists[f] = d
    return lists

def save(lists):
    for f, d in lists.items():
        with open(os.path.join(HELD, f), 'w') as o:
            for path in sorted(d):
                o.write('%s # %s\n' % (path, d[path]))

def build():
    r = subprocess.run(['dotnet', 'build', os.path.join(ROOT, 'App'), '--no-incremental', '-nologo', '-v', 'q', '-clp:ErrorsOnly'],
                       capture_output=True, text=True)
    errs = OrderedDict()
    for line in r.stdout.splitlines():
        m = ERR.match(line.strip())
        if m:
            rel = os.path.relpath(m.group('path'), ROOT)
            errs.setdefault(rel, reason(m.group('code'), m.group('msg')))
    return r.returncode, errs, r.stdout

def main():
    lists = load()
    if '--retry' in sys.argv:
        old = {p: w for d in lists.values() for p, w in d.items()}
        lists = {f: OrderedDict() for f in lists}
    else:
        old = {}
    while True:
        save(lists)
        rc, errs, out = build()
        if not errs:
            if rc != 0:
                print(out[-3000:]); sys.exit(1)
            break
        print('holding out %d files' % len(errs), flush=True)
        for rel, why in errs.items():
            lists.setdefault(list_for(rel), OrderedDict())[rel] = old.get(rel) if old.get(rel) and why.startswith('CS') else why
    save(lists)
    print('build passes; held out: %d' % sum(len(d) for d in lists.values()))

main()
