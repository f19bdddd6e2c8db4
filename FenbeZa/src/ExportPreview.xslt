<?xml version="1.0" encoding="utf-8"?>
<!-- Предпросмотр выгружаемого пакета DATA_PACKET_NI: каждый элемент с вложенными элементами
     выводится рамкой с таблицей своих атрибутов и простых полей. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>

  <xsl:template match="/">
    <html>
      <head>
        <meta http-equiv="Content-Type" content="text/html; charset=utf-8"/>
        <title>Просмотр выгружаемых данных</title>
        <style>body { font-family: Arial; font-size: 10pt } td { padding: 2px 6px }</style>
      </head>
      <body>
        <xsl:apply-templates select="*"/>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="*">
    <fieldset>
      <legend><b><xsl:value-of select="name()"/></b></legend>
      <table border="1" cellspacing="0">
        <xsl:for-each select="@*">
          <tr><td><xsl:value-of select="name()"/></td><td><xsl:value-of select="."/></td></tr>
        </xsl:for-each>
        <xsl:for-each select="*[not(*)]">
          <tr><td><xsl:value-of select="name()"/></td><td><xsl:value-of select="."/></td></tr>
        </xsl:for-each>
      </table>
      <xsl:apply-templates select="*[*]"/>
    </fieldset>
  </xsl:template>
</xsl:stylesheet>
