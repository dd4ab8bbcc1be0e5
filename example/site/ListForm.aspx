<%@ Page Language="C#" Inherits="ExampleHost.ListFormPage" %>
