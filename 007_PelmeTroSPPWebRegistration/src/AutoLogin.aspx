<%@ Page Language="C#" AutoEventWireup="true" Inherits="PelmeTro.SPP.WebRegistration.AutoLogin" %>
