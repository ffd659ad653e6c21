<%@ WebHandler Language="C#" Class="syveNex.api.upload_ajax" %>
