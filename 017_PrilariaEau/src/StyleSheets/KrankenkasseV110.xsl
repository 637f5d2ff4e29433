<?xml version="1.0" encoding="utf-8"?>
<!-- eAU 1.1 (KBV_PR_EAU_Bundle|1.1.0) als HTML: Ausfertigung zur Vorlage bei der Krankenkasse. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:f="http://hl7.org/fhir" exclude-result-prefixes="f">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>
  <xsl:variable name="r" select="/f:Bundle/f:entry/f:resource"/>
  <xsl:variable name="au" select="$r/f:Condition[starts-with(f:meta/f:profile/@value, 'https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Condition_AU')]"/>
  <xsl:template match="/">
    <html>
      <head><meta charset="utf-8"/><title>Arbeitsunfähigkeitsbescheinigung</title></head>
      <body style="font-family:Arial,sans-serif;font-size:10pt">
        <h2>Arbeitsunfähigkeitsbescheinigung</h2>
        <p>Ausfertigung zur Vorlage bei der Krankenkasse</p>
        <table border="1" cellpadding="4" style="border-collapse:collapse">
          <tr><td>Krankenkasse</td><td><xsl:value-of select="$r/f:Coverage/f:payor/f:display/@value"/> (IK <xsl:value-of select="$r/f:Coverage/f:payor/f:identifier/f:value/@value"/>)</td></tr>
          <tr><td>Versicherte(r)</td><td><xsl:apply-templates select="$r/f:Patient/f:name"/></td></tr>
          <tr><td>geboren am</td><td><xsl:call-template name="datum"><xsl:with-param name="d" select="$r/f:Patient/f:birthDate/@value"/></xsl:call-template></td></tr>
          <tr><td>Versicherten-Nr.</td><td><xsl:value-of select="$r/f:Patient/f:identifier/f:value/@value"/></td></tr>
          <tr><td>Bescheinigung</td><td><xsl:value-of select="$r/f:Composition/f:type/f:coding[f:system/@value='https://fhir.kbv.de/CodeSystem/KBV_CS_EAU_AU_Type']/f:code/@value"/></td></tr>
          <tr><td>arbeitsunfähig seit</td><td><xsl:call-template name="datum"><xsl:with-param name="d" select="$au/f:onsetPeriod/f:start/@value"/></xsl:call-template></td></tr>
          <tr><td>voraussichtlich bis</td><td><xsl:call-template name="datum"><xsl:with-param name="d" select="$au/f:onsetPeriod/f:end/@value"/></xsl:call-template></td></tr>
          <tr><td>festgestellt am</td><td><xsl:call-template name="datum"><xsl:with-param name="d" select="$au/f:extension[@url='http://hl7.org/fhir/StructureDefinition/condition-assertedDate']/f:valueDateTime/@value"/></xsl:call-template></td></tr>
          <tr><td>Unfall/Unfallfolgen (1), Arbeitsunfall (2), Versorgungsleiden (3)</td><td><xsl:for-each select="$au/f:extension[@url='http://hl7.org/fhir/StructureDefinition/condition-dueTo']"><xsl:value-of select="f:valueCodeableConcept/f:coding/f:code/@value"/><xsl:text> </xsl:text></xsl:for-each></td></tr>
          <tr><td>Diagnosen (ICD-10-GM)</td><td><xsl:for-each select="$r/f:Condition/f:code/f:coding[f:system/@value='http://fhir.de/CodeSystem/bfarm/icd-10-gm']"><div><xsl:value-of select="f:code/@value"/><xsl:for-each select="f:extension"><xsl:text> </xsl:text><xsl:value-of select="f:valueCoding/f:code/@value"/></xsl:for-each></div></xsl:for-each><xsl:value-of select="$r/f:Condition[not(f:code/f:coding)]/f:code/f:text/@value"/></td></tr>
          <tr><td>Arzt</td><td><xsl:apply-templates select="$r/f:Practitioner[1]/f:name"/> (LANR <xsl:value-of select="$r/f:Practitioner[1]/f:identifier/f:value/@value"/>)</td></tr>
          <tr><td>Praxis</td><td><xsl:value-of select="$r/f:Organization/f:name/@value"/> (BSNR <xsl:value-of select="$r/f:Organization/f:identifier/f:value/@value"/>)</td></tr>
          <tr><td>Ausstellungsdatum</td><td><xsl:call-template name="datum"><xsl:with-param name="d" select="$r/f:Composition/f:date/@value"/></xsl:call-template></td></tr>
        </table>
      </body>
    </html>
  </xsl:template>
  <xsl:template match="f:name">
    <xsl:value-of select="f:given/@value"/><xsl:text> </xsl:text><xsl:value-of select="f:family/@value"/>
  </xsl:template>
  <!-- JJJJ-MM-TT wird TT.MM.JJJJ -->
  <xsl:template name="datum">
    <xsl:param name="d"/>
    <xsl:if test="$d"><xsl:value-of select="concat(substring($d, 9, 2), '.', substring($d, 6, 2), '.', substring($d, 1, 4))"/></xsl:if>
  </xsl:template>
</xsl:stylesheet>
