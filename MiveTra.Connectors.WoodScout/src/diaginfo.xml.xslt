<?xml version="1.0" encoding="utf-8"?>
<!-- Copies a diaginfo file unchanged (/DiagInfo/AOClass/Message[@id][@nameId] and its texts). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes" encoding="utf-8"/>
  <xsl:template match="/DiagInfo">
    <xsl:copy-of select="."/>
  </xsl:template>
</xsl:stylesheet>
