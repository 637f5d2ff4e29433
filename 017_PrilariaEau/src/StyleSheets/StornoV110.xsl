<?xml version="1.0" encoding="utf-8"?>
<!-- eAU-Storno 1.1 (KBV_PR_EAU_Storno_Composition|1.1.0) als HTML. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:f="http://hl7.org/fhir" exclude-result-prefixes="f">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>
  <xsl:variable name="r" select="/f:Bundle/f:entry/f:resource"/>
  <xsl:template match="/">
    <html>
      <head><meta charset="utf-8"/><title>Storno Arbeitsunfähigkeitsbescheinigung</title></head>
      <body style="font-family:Arial,sans-serif;font-size:10pt">
        <h2>Storno der Arbeitsunfähigkeitsbescheinigung</h2>
        <table border="1" cellpadding="4" style="border-collapse:collapse">
          <tr><td>stornierte eAU</td><td><xsl:value-of select="$r/f:List/f:entry[f:deleted/@value='true']/f:item/f:identifier/f:value/@value"/></td></tr>
          <tr><td>Stornierungsdatum</td><td><xsl:value-of select="concat(substring($r/f:Composition/f:date/@value, 9, 2), '.', substring($r/f:Composition/f:date/@value, 6, 2), '.', substring($r/f:Composition/f:date/@value, 1, 4))"/></td></tr>
          <tr><td>Arzt</td><td><xsl:value-of select="$r/f:Practitioner/f:name/f:given/@value"/><xsl:text> </xsl:text><xsl:value-of select="$r/f:Practitioner/f:name/f:family/@value"/> (LANR <xsl:value-of select="$r/f:Practitioner/f:identifier/f:value/@value"/>)</td></tr>
          <tr><td>Praxis</td><td><xsl:value-of select="$r/f:Organization/f:name/@value"/> (BSNR <xsl:value-of select="$r/f:Organization/f:identifier/f:value/@value"/>)</td></tr>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
