<%@ Assembly Name="ZALNEVIO.Labs.ProjektRepository.ImageProxyField" %>
<%@ WebHandler Language="C#" Class="ZALNEVIO.Labs.ProjektRepository.ImageProxyField.ImageProxyService.ImageProxyServiceHandler" %>
