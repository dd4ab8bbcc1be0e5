<%@ Page Language="C#" Inherits="ExampleHost.ListViewPage" %>
