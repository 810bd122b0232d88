<%@ Application Codebehind="Global.asax.cs" Inherits="Ixtenex.Asset.WebAPI.WebApiApplication" Language="C#" %>
