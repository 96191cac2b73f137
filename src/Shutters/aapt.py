import os, re, shutil, subprocess, sys
o = sys.argv[1]; res = os.path.join(o, 'res'); gen = os.path.join(o, 'aapt'); case = {}
for d in (res, gen): shutil.rmtree(d, True)
for d, _, fs in os.walk('Resources'):
    t = os.path.relpath(d, 'Resources'); os.makedirs(os.path.join(res, t), exist_ok=True)
    for f in fs:
        shutil.copy(os.path.join(d, f), os.path.join(res, t, f.lower()))
        case[(t.split('-')[0], f.split('.')[0].lower())] = f.split('.')[0]
os.makedirs(gen)
subprocess.run(['aapt', 'package', '-f', '-m', '-J', gen, '-M', 'Properties/AndroidManifest.xml', '-S', res,
                '-I', '/usr/share/android-framework-res/framework-res.apk'], check=True)
j = [os.path.join(d, f) for d, _, fs in os.walk(gen) for f in fs if f == 'R.java'][0]
s = re.sub(r'int\[\][^;]*;', '', open(j).read())
cs = 'namespace Shutters {\npublic partial class Resource {\n'
for c, b in re.findall(r'static final class (\w+) \{(.*?)\}', s, re.S):
    cs += '  public partial class %s {\n' % (c[0].upper() + c[1:])
    for n, v in re.findall(r'int (\w+)=(0x[0-9a-f]+);', b):
        cs += '    public const int %s = %s;\n' % (case.get((c, n), n), v)
    cs += '  }\n'
open(os.path.join(o, 'Resource.designer.cs'), 'w').write(cs + '}\n}\n')
