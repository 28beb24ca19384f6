<%@ Page Language="C#" AutoEventWireup="true" Inherits="PelmeTro.SPP.CustomPages.Settings.Checkout" %>
