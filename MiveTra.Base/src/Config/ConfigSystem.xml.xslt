<?xml version="1.0" encoding="utf-8"?>
<!--
  ConfigSystem.xml (standard XML) to the XmlSerializer form of MiveTra.Base.Config.ConfigConfig.
  Input:  <ConfigSystem><Provider provider="XML|INI" arg="file" logicalRootPath="/Config/..."><XsltTranform file=".." assembly=".."/></Provider>...</ConfigSystem>
  Output: <ConfigConfig><Providers><ProviderConfig provider=".." arg=".." logicalRootPath=".."><XsltTranform .../></ProviderConfig>...</Providers></ConfigConfig>
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes"/>

  <xsl:template match="/">
    <ConfigConfig>
      <Providers>
        <xsl:for-each select="/*/*[local-name()='Provider']">
          <ProviderConfig>
            <xsl:copy-of select="@provider|@arg|@logicalRootPath|@xsltFileName|@xsltContent"/>
            <xsl:for-each select="*[local-name()='XsltTranform']">
              <XsltTranform>
                <xsl:copy-of select="@file|@assembly"/>
              </XsltTranform>
            </xsl:for-each>
          </ProviderConfig>
        </xsl:for-each>
      </Providers>
    </ConfigConfig>
  </xsl:template>
</xsl:stylesheet>
