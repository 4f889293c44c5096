<?xml version="1.0" encoding="utf-8"?>
<!--
  Answers a controller's search of the music library: the artists, albums or tracks whose name
  starts with the letter whose code is sSearch (sSearchType Artist, Album, or Track), as a tree
  of elements carrying Name, with SourceURL on the tracks that can be queued.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" />
  <xsl:param name="sSearch" />
  <xsl:param name="sSearchType" />

  <xsl:template match="/">
    <CommandSet SourceDevice="SERVER">
      <Command Action="Search" AddHocUsed="true">
        <xsl:choose>
          <xsl:when test="$sSearchType = 'Artist'">
            <xsl:apply-templates select="/Artists/Artist[@Search = $sSearch]">
              <xsl:sort select="@SortText" />
            </xsl:apply-templates>
          </xsl:when>
          <xsl:when test="$sSearchType = 'Album'">
            <xsl:apply-templates select="/Artists/Artist/Album[@Search = $sSearch]">
              <xsl:sort select="@SortText" />
            </xsl:apply-templates>
          </xsl:when>
          <xsl:otherwise>
            <xsl:apply-templates select="/Artists/Artist/Album/Track[@Search = $sSearch]">
              <xsl:sort select="@SortText" />
            </xsl:apply-templates>
          </xsl:otherwise>
        </xsl:choose>
      </Command>
    </CommandSet>
  </xsl:template>

  <xsl:template match="Artist">
    <Artist Name="{@Name}">
      <xsl:apply-templates select="Album">
        <xsl:sort select="@SortText" />
      </xsl:apply-templates>
    </Artist>
  </xsl:template>

  <xsl:template match="Album">
    <Album Name="{@Name}">
      <xsl:apply-templates select="Track">
        <xsl:sort select="@Id" data-type="number" />
        <xsl:sort select="@SortText" />
      </xsl:apply-templates>
    </Album>
  </xsl:template>

  <xsl:template match="Track">
    <Track Name="{@Name}" SourceURL="{@SourceURL}" />
  </xsl:template>
</xsl:stylesheet>
