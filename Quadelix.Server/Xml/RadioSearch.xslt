<?xml version="1.0" encoding="utf-8"?>
<!--
  Answers a controller's search of the radio library: the stations (sSearchType Station or
  Radio), or the genres with their stations (Genre), whose name starts with the letter whose code
  is sSearch, as elements carrying Name, with SourceURL on the stations that can be queued.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" />
  <xsl:param name="sSearch" />
  <xsl:param name="sSearchType" />

  <xsl:template match="/">
    <CommandSet SourceDevice="SERVER">
      <Command Action="Search" AddHocUsed="true">
        <xsl:choose>
          <xsl:when test="$sSearchType = 'Genre'">
            <xsl:for-each select="/Radio/GenreList/Genre[@Search = $sSearch]">
              <xsl:sort select="@Type" />
              <xsl:variable name="type" select="@Type" />
              <Genre Name="{@Type}">
                <xsl:apply-templates select="/Radio/Stations/Station[Genres/Genre/@Type = $type]">
                  <xsl:sort select="@Name" />
                </xsl:apply-templates>
              </Genre>
            </xsl:for-each>
          </xsl:when>
          <xsl:otherwise>
            <xsl:apply-templates select="/Radio/Stations/Station[@Search = $sSearch]">
              <xsl:sort select="@Name" />
            </xsl:apply-templates>
          </xsl:otherwise>
        </xsl:choose>
      </Command>
    </CommandSet>
  </xsl:template>

  <xsl:template match="Station">
    <Station Name="{@Name}" SourceURL="{@SourceURL}" />
  </xsl:template>
</xsl:stylesheet>
