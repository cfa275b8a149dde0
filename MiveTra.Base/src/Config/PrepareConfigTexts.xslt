<?xml version="1.0" encoding="utf-8"?>
<!--
  The texts of a config file (standard XML, before the provider's own XSLT) for ConfigResourceReader:
  <Texts>
    <DE-DE neutralCulture="True"><Text id=".." content=".."/>...</DE-DE>  (main language: the file without target-language)
    <DE><Text .../></DE>                                                (same texts under the neutral culture)
    ...
  </Texts>
  One xl:xliff/file per language; its language is @target-language, else @source-language. Three-letter
  codes (ISO 639-2 and the product codes of LanguageConverter) are mapped to culture names below; a
  language given as culture name ("de-DE") is taken as it is. Files without texts are left out.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes"/>

  <xsl:variable name="lower" select="'abcdefghijklmnopqrstuvwxyz'"/>
  <xsl:variable name="upper" select="'ABCDEFGHIJKLMNOPQRSTUVWXYZ'"/>

  <xsl:template match="/">
    <Texts>
      <xsl:for-each select="/*/*[local-name()='xliff']/*[local-name()='file'][.//*[local-name()='trans-unit']]">
        <xsl:variable name="language">
          <xsl:choose>
            <xsl:when test="@target-language">
              <xsl:value-of select="@target-language"/>
            </xsl:when>
            <xsl:otherwise>
              <xsl:value-of select="@source-language"/>
            </xsl:otherwise>
          </xsl:choose>
        </xsl:variable>
        <xsl:variable name="culture">
          <xsl:call-template name="culture">
            <xsl:with-param name="code" select="translate(normalize-space($language), $lower, $upper)"/>
          </xsl:call-template>
        </xsl:variable>
        <xsl:element name="{$culture}">
          <xsl:if test="not(@target-language)">
            <xsl:attribute name="neutralCulture">True</xsl:attribute>
          </xsl:if>
          <xsl:call-template name="texts"/>
        </xsl:element>
        <xsl:if test="contains($culture, '-')">
          <xsl:element name="{substring-before($culture, '-')}">
            <xsl:call-template name="texts"/>
          </xsl:element>
        </xsl:if>
      </xsl:for-each>
    </Texts>
  </xsl:template>

  <xsl:template name="texts">
    <xsl:for-each select=".//*[local-name()='trans-unit']">
      <Text>
        <xsl:attribute name="id">
          <xsl:value-of select="@id"/>
        </xsl:attribute>
        <xsl:attribute name="content">
          <xsl:value-of select="*[local-name()='source']"/>
        </xsl:attribute>
      </Text>
    </xsl:for-each>
  </xsl:template>

  <xsl:template name="culture">
    <xsl:param name="code"/>
    <xsl:choose>
      <xsl:when test="contains($code, '-') or string-length($code) = 2"><xsl:value-of select="$code"/></xsl:when>
      <xsl:when test="$code='DEU' or $code='GER'">DE-DE</xsl:when>
      <xsl:when test="$code='ENG'">EN-GB</xsl:when>
      <xsl:when test="$code='ENU'">EN-US</xsl:when>
      <xsl:when test="$code='FRA' or $code='FRE'">FR-FR</xsl:when>
      <xsl:when test="$code='ITA'">IT-IT</xsl:when>
      <xsl:when test="$code='ESP' or $code='ESN' or $code='SPA'">ES-ES</xsl:when>
      <xsl:when test="$code='NLD' or $code='DUT'">NL-NL</xsl:when>
      <xsl:when test="$code='PLK' or $code='POL'">PL-PL</xsl:when>
      <xsl:when test="$code='CSY' or $code='CES' or $code='CZE'">CS-CZ</xsl:when>
      <xsl:when test="$code='RUS'">RU-RU</xsl:when>
      <xsl:when test="$code='CHS' or $code='ZHO' or $code='CHI'">ZH-CN</xsl:when>
      <xsl:when test="$code='JPN'">JA-JP</xsl:when>
      <xsl:when test="$code='KOR'">KO-KR</xsl:when>
      <xsl:when test="$code='PTG' or $code='POR'">PT-PT</xsl:when>
      <xsl:when test="$code='PTB'">PT-BR</xsl:when>
      <xsl:when test="$code='DAN'">DA-DK</xsl:when>
      <xsl:when test="$code='SVE' or $code='SWE'">SV-SE</xsl:when>
      <xsl:when test="$code='NOR' or $code='NOB'">NO-NO</xsl:when>
      <xsl:when test="$code='FIN'">FI-FI</xsl:when>
      <xsl:when test="$code='HUN'">HU-HU</xsl:when>
      <xsl:when test="$code='TRK' or $code='TUR'">TR-TR</xsl:when>
      <xsl:when test="$code='ROM' or $code='RON' or $code='RUM'">RO-RO</xsl:when>
      <xsl:when test="$code='SKY' or $code='SLK' or $code='SLO'">SK-SK</xsl:when>
      <xsl:when test="$code='SLV'">SL-SI</xsl:when>
      <xsl:when test="$code='HRV'">HR-HR</xsl:when>
      <xsl:when test="$code='BGR' or $code='BUL'">BG-BG</xsl:when>
      <xsl:when test="$code='LTH' or $code='LIT'">LT-LT</xsl:when>
      <xsl:when test="$code='LVI' or $code='LAV'">LV-LV</xsl:when>
      <xsl:when test="$code='ETI' or $code='EST'">ET-EE</xsl:when>
      <xsl:when test="$code='ELL' or $code='GRE'">EL-GR</xsl:when>
      <xsl:when test="$code='ARA'">AR-AE</xsl:when>
      <xsl:when test="$code='FAR' or $code='FAS' or $code='PER'">FA-IR</xsl:when>
      <xsl:otherwise><xsl:value-of select="$code"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
