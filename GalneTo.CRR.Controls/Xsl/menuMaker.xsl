<?xml version="1.0" encoding="utf-8"?>
<!--
  The MenuContainer's menu: the title, then each application of
  <menu><application name="..."><section name="..." pageId="..."/></application></menu> with its
  sections; the section of the current page is marked. A click posts back "app$name" or
  "section$name" through the postback codes, in place of MERGEFIELD.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" omit-xml-declaration="yes" />
  <xsl:param name="menuTitle" />
  <xsl:param name="currentPageId" />
  <xsl:param name="applicationPostBackCode" />
  <xsl:param name="sectionPostBackCode" />

  <xsl:template match="/menu">
    <div class="menuTitle"><xsl:value-of select="$menuTitle" /></div>
    <ul class="menu">
      <xsl:for-each select="application">
        <li>
          <a href="javascript:void(0);">
            <xsl:attribute name="onclick">
              <xsl:call-template name="merge">
                <xsl:with-param name="text" select="$applicationPostBackCode" />
                <xsl:with-param name="with" select="@name" />
              </xsl:call-template>
            </xsl:attribute>
            <xsl:value-of select="@name" />
          </a>
          <ul>
            <xsl:for-each select="section">
              <li>
                <xsl:if test="@pageId = $currentPageId">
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
