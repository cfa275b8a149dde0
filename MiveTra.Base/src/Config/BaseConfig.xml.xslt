<?xml version="1.0" encoding="utf-8"?>
<!--
  BaseConfig.xml (standard XML) to the document of the provider mounted at /Config/Software/Base:
  the root element becomes <Base>; its attributes and its content without namespace are kept,
  the texts (xl:xliff) and other blocks of the config engine are dropped.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes"/>

  <xsl:template match="/*">
    <Base>
      <xsl:copy-of select="@*[namespace-uri()='']"/>
      <xsl:copy-of select="node()[not(self::*) or namespace-uri()='']"/>
    </Base>
  </xsl:template>
</xsl:stylesheet>
