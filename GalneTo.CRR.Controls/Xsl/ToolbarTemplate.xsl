<?xml version="1.0" encoding="utf-8"?>
<!--
  The XMLToolbar: one link per item of <toolbar><item tag="..." text="..." image="..."/></toolbar>,
  whose click runs the postback code with the item's tag in place of %toolbarItemTag%.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" omit-xml-declaration="yes" />
  <xsl:param name="controlID" />
  <xsl:param name="postBackCode" />

  <xsl:template match="/toolbar">
    <div id="{$controlID}" class="xmlToolbar">
      <xsl:for-each select="item">
        <a href="javascript:void(0);" title="{@text}">
          <xsl:attribute name="onclick">
            <xsl:call-template name="replace">
              <xsl:with-param name="text" select="$postBackCode" />
              <xsl:with-param name="with" select="@tag" />
            </xsl:call-template>
          </xsl:attribute>
          <xsl:if test="@image">
            <img src="{@image}" alt="{@text}" />
          </xsl:if>
          <xsl:value-of select="@text" />
        </a>
      </xsl:for-each>
    </div>
  </xsl:template>

  <xsl:template name="replace">
    <xsl:param name="text" />
    <xsl:param name="with" />
    <xsl:choose>
      <xsl:when test="contains($text, '%toolbarItemTag%')">
        <xsl:value-of select="concat(substring-before($text, '%toolbarItemTag%'), $with)" />
        <xsl:call-template name="replace">
          <xsl:with-param name="text" select="substring-after($text, '%toolbarItemTag%')" />
          <xsl:with-param name="with" select="$with" />
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="$text" />
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
