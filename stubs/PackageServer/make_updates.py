#!/usr/bin/env python3
# Stand-in for the package update server's files (notes/jobs.md §5): writes updates/LanrovelEngineering
# and updates/Help with their app.packages.dictionary, .chk and packages, made from the texts the app's
# own packages are made from (SmartKeyPad.Droid/Assets: Descriptions/NAME folders, ErrorHints/*.xml),
# each package as the 002 build makes it (NAME.lpk = NAME.ldp or NAME.xml + NAME.manifest). One
# description package is one version newer than the app's (version 1.1, document version 1.1).
# Usage: make_updates.py [OUTPUT_FOLDER [NEWER_PACKAGE]]  (defaults: this folder, i500demo)
import base64, datetime, hashlib, io, os, sys, zipfile

here = os.path.dirname(os.path.abspath(__file__))
assets = os.path.join(here, "..", "..", "SmartKeyPad.Droid", "Assets")
out = sys.argv[1] if len(sys.argv) > 1 else here
newer = sys.argv[2] if len(sys.argv) > 2 else "i500demo"
simulation = "i500sim"  # the simulated drive's description, shipped apart from the packages
stamp = datetime.datetime.now().strftime("%m/%d/%Y %H:%M:%S")


def zipped(files):
    data = io.BytesIO()
    with zipfile.ZipFile(data, "w", zipfile.ZIP_DEFLATED) as archive:
        for name, content in files:
            archive.writestr(name, content)
    return data.getvalue()


def write_dictionary(folder, packages):
    """packages: (name, content folder, payload file name, payload bytes, version)"""
    os.makedirs(folder, exist_ok=True)
    infos = ""
    for name, content, payload_name, payload, version in packages:
        manifest = ('<PackageManifest SchemaVersion="1.1"><Description><Name>%s</Name><Content>%s</Content></Description>'
                    '<FileInfo><Filename>%s.lpk</Filename></FileInfo><Identification><Id>%s</Id><Version>%s</Version>'
                    '</Identification></PackageManifest>' % (name, content, name, name, version))
        lpk = zipped([(payload_name, payload), (name + ".manifest", manifest)])
        os.makedirs(os.path.join(folder, content), exist_ok=True)
        with open(os.path.join(folder, content, name + ".lpk"), "wb") as f:
            f.write(lpk)
        infos += ('<PackageInfo><Description><Name>%s</Name><Content>%s</Content></Description><FileInfo><Filename>%s.lpk</Filename>'
                  '<Size>%d</Size><Hash>%s</Hash></FileInfo><Identification><Id>%s</Id><Version>%s</Version></Identification></PackageInfo>'
                  % (name, content, name, len(lpk), base64.b64encode(hashlib.sha256(lpk).digest()).decode(), name, version))
    dictionary = ('<PackageDictionary SchemaVersion="1.1" DateTime="%s">%s</PackageDictionary>' % (stamp, infos)).encode()
    with open(os.path.join(folder, "app.packages.dictionary"), "wb") as f:
        f.write(dictionary)
    with open(os.path.join(folder, "app.packages.dictionary.chk"), "w") as f:
        f.write('<PackageContentHash DateTime="%s" Hash="%s"/>' % (stamp, base64.b64encode(hashlib.sha256(dictionary).digest()).decode()))


descriptions = []
folder = os.path.join(assets, "Descriptions")
for name in sorted(os.listdir(folder)) if os.path.isdir(folder) else []:
    if name == simulation:
        continue
    files = []
    for directory, _, names in os.walk(os.path.join(folder, name)):
        for file_name in names:
            with open(os.path.join(directory, file_name), "rb") as f:
                text = f.read()
            if name == newer and file_name == name + ".lxd":
                text = text.replace(b'DocumentVersion="1.0"', b'DocumentVersion="1.1"', 1)
            files.append((os.path.relpath(os.path.join(directory, file_name), os.path.join(folder, name)).replace(os.sep, "/"), text))
    descriptions.append((name, "Packages", name + ".ldp", zipped(sorted(files)), "1.1" if name == newer else "1.0"))
write_dictionary(os.path.join(out, "updates", "LanrovelEngineering"), descriptions)

hints = []
folder = os.path.join(assets, "ErrorHints")
for file_name in sorted(os.listdir(folder)) if os.path.isdir(folder) else []:
    if file_name.endswith(".xml"):
        with open(os.path.join(folder, file_name), "rb") as f:
            hints.append((file_name[:-4], "ErrorHints", file_name, f.read(), "1.0"))
write_dictionary(os.path.join(out, "updates", "Help"), hints)
