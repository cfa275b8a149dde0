<?xml version="1.0" encoding="utf-8"?>
<!--
  The h1 file as H1Provider reads it (<root><Keyword>value<!- -comment- -></Keyword>...</root>) to the
  document of the provider mounted at /Control. All keywords are kept.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes"/>

  <xsl:template match="/*">
    <Control>
      <xsl:copy-of select="@*|node()"/>
    </Control>
  </xsl:template>
</xsl:stylesheet>
