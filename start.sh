#!/bin/bash
# Builds the program and the device stand-in, lays beside the program a sample firmware package
# signed with a key made for this run (no key or certificate ships), starts the stand-in devices
# of stubs/device/devices.json, then the program. Arguments go to the program, e.g.
#   ./start.sh -add=127.0.0.2          (search by address at start)
# Needs root (the stand-in serves on ports 443/8443 of 127.0.0.x), openssl and xmlsec1.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Sv2Updater.csproj -nologo -v:q
dotnet build stubs/device/Device.csproj -nologo -v:q
out=bin/Debug

openssl req -x509 -newkey rsa:2048 -nodes -keyout "$out/try-key.pem" -out "$out/try-cert.pem" -days 1 -subj "/CN=Package signing" 2>/dev/null
openssl x509 -in "$out/try-cert.pem" -outform der -out "$out/PackageSigning.cer"
head -c 65536 /dev/urandom > "$out/firmware.bin"
cat > "$out/encoder.template.xml" <<'XML'
<?xml version="1.0" encoding="utf-8"?>
<UpdatePackageContents>
  <Version>1.00.00.002</Version>
  <DevicePath>/dev/mmcblk0</DevicePath>
  <PasswordProtected>Full</PasswordProtected>
  <UpnpIdentifier>Sv2UpnpDevice:1</UpnpIdentifier>
  <ProductIdentifierList><string>07043548:2017</string></ProductIdentifierList>
  <ModelList><string>2017::Encoder</string></ModelList>
  <Components>
    <Component>
      <Name>FIRMWARE</Name>
      <UpdateFileName>firmware.bin</UpdateFileName>
      <VersionList><string>1.00.00.002</string></VersionList>
      <ComponentImportance>Primary</ComponentImportance>
    </Component>
  </Components>
  <Signature xmlns="http://www.w3.org/2000/09/xmldsig#">
    <SignedInfo>
      <CanonicalizationMethod Algorithm="http://www.w3.org/TR/2001/REC-xml-c14n-20010315"/>
      <SignatureMethod Algorithm="http://www.w3.org/2001/04/xmldsig-more#rsa-sha256"/>
      <Reference URI="">
        <Transforms><Transform Algorithm="http://www.w3.org/2000/09/xmldsig#enveloped-signature"/></Transforms>
        <DigestMethod Algorithm="http://www.w3.org/2001/04/xmlenc#sha256"/>
        <DigestValue/>
      </Reference>
    </SignedInfo>
    <SignatureValue/>
  </Signature>
</UpdatePackageContents>
XML
xmlsec1 --sign --privkey-pem "$out/try-key.pem" --output "$out/encoder.contents.xml" "$out/encoder.template.xml"
rm "$out/encoder.template.xml" "$out/try-key.pem" "$out/try-cert.pem"

dotnet stubs/device/bin/Debug/net10.0/Device.dll stubs/device/devices.json --parent $$ &
sleep 5
cd "$out"
if [ -n "${DISPLAY:-}" ]; then mono Sv2Updater.exe "$@"; else xvfb-run -a mono Sv2Updater.exe "$@"; fi
