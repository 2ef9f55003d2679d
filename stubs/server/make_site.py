#!/usr/bin/env python3
# Makes the folder that the vendor-server STAND-IN (vendor_server.py) serves: the two XML files
# FormMain's update check reads and a tool file made for the purpose (a zip holding a note and
# fixed pseudo-random bytes), offered as version VERSION.
# Usage: python3 make_site.py FOLDER VERSION      (VERSION e.g. 2.0.8 or 2.0.7)
import os
import random
import sys
import zipfile

folder, version = sys.argv[1], sys.argv[2]
os.makedirs(folder, exist_ok=True)
tool = "ElroNex_V%s.zip" % version
with zipfile.ZipFile(os.path.join(folder, tool), "w") as z:
    z.writestr(zipfile.ZipInfo("README.txt", (2024, 1, 1, 0, 0, 0)),
               "Stand-in for ElroNex %s, served by stubs/server/vendor_server.py.\n" % version)
    z.writestr(zipfile.ZipInfo("payload.bin", (2024, 1, 1, 0, 0, 0)), random.Random(version).randbytes(300000))
size = os.path.getsize(os.path.join(folder, tool))
with open(os.path.join(folder, "ResourceXmlVersion.xml"), "w") as f:
    f.write('<?xml version="1.0" encoding="utf-8"?>\n<Resource><Version>1.0.1</Version></Resource>\n')
with open(os.path.join(folder, "WeldefenDownloadResource.xml"), "w") as f:
    f.write('<?xml version="1.0" encoding="utf-8"?>\n<Resource><Version>1.0.1</Version><WeldefenTool>'
            '<Item Name="ISP Tool"><Version>%s</Version>'
            '<URL>https://www.vendor-cn.example/download/%s</URL>'
            '<URLEN>https://www.vendor-intl.example/download/%s</URLEN>'
            '<Size>%d</Size></Item></WeldefenTool></Resource>\n' % (version, tool, tool, size))
