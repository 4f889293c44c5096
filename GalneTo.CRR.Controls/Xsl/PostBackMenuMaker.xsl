<?xml version="1.0" encoding="utf-8"?>
<!--
  The MenuContainer's menu after one of its links posted back: the current application and
  section as the title, every application, and the sections of the current application only,
  the current one marked. Links post back as in menuMaker.xsl.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" omit-xml-declaration="yes" />
  <xsl:param name="currentApplication" />
  <xsl:param name="currentSection" />
  <xsl:param name="applicationPostBackCode" />
  <xsl:param name="sectionPostBackCode" />

  <xsl:template match="/menu">
    <div class="menuTitle">
      <xsl:value-of select="$currentApplication" />
      <xsl:if test="$currentSection != ''"> - <xsl:value-of select="$currentSection" /></xsl:if>
    </div>
    <ul class="menu">
      <xsl:for-each select="application">
        <li>
          <xsl:if test="@name = $currentApplication">
            <xsl:attribute name="class">current</xsl:attribute>
          </xsl:if>
          <a href="javascript:void(0);">
            <xsl:attribute name="onclick">
              <xsl:call-template name="merge">
                <xsl:with-param name="text" select="$applicationPostBackCode" />
                <xsl:with-param name="with" select="@name" />
              </xsl:call-template>
            </xsl:attribute>
            <xsl:value-of select="@name" />
          </a>
          <xsl:if test="@name = $currentApplication">
            <ul>
              <xsl:for-each select="section">
                <li>
                  <xsl:if test="@name = $currentSection">
                    <xsl:attribute name="class">current</xsl:attribute>
                  </xsl:if>
                  <a href="javascript:void(0);">
                    <xsl:attribute name="onclick">
                      <xsl:call-template name="merge">
                        <xsl:with-param name="text" select="$sectionPostBackCode" />
                        <xsl:with-param name="with" select="@name" />
                      </xsl:call-template>
                    </xsl:attribute>
                    <xsl:value-of select="@name" />
                  </a>
                </li>
              </xsl:for-each>
            </ul>
          </xsl:if>
        </li>
      </xsl:for-each>
    </ul>
  </xsl:template>

  <xsl:template name="merge">
    <xsl:param name="text" />
    <xsl:param name="with" />
    <xsl:value-of select="concat(substring-before($text, 'MERGEFIELD'), $with, substring-after($text, 'MERGEFIELD'))" />
  </xsl:template>
</xsl:stylesheet>
