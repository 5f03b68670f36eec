<%@ Page Language="C#" %>
<%-- Test-only page, copied into the test's own copy of the site: signs the given login id in. --%>
<% Session["LoginID"] = Request.QueryString["id"]; %>signed in
