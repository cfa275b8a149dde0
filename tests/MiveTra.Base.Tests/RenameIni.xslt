<?xml version="1.0" encoding="utf-8"?>
<!-- Renames the root of an INI document to the last node of the test's mount path. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="/*">
    <Machine>
      <xsl:copy-of select="node()"/>
    </Machine>
  </xsl:template>
</xsl:stylesheet>
