/*
 * Client for a SOAP synchronization service: each operation has a blocking form that passes its
 * arguments to Invoke and casts the first result element, and a Begin/End pair doing the same
 * through BeginInvoke and EndInvoke. Every operation sends AuthHeaderValue as a SOAP header and
 * runs through CompressionSoapExtension, so callers set the endpoint in the constructor and fill
 * AuthHeaderValue before calling.
 */
namespace Common.Synchronization
{
	using System;
	using System.Web.Services;
	using System.Diagnostics;
	using System.Web.Services.Protocols;
	using System.Xml.Serialization;
	using System.ComponentModel;
	using Microsoft.Synchronization.Data;
	
	
	/// <summary>
	/// DebuggerStepThrough makes the debugger step over these methods; the binding name and
	/// namespace set the SOAP namespace used in the messages.
	/// </summary>
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Web.Services.WebServiceBindingAttribute(Name="ServiceSoap", Namespace="http://tempuri.org/")]
	public class WebServiceProxy : System.Web.Services.Protocols.SoapHttpClientProtocol {
		
		/// <summary>
		/// Each operation's SoapHeaderAttribute names this field, and the header is located by that
		/// name through reflection, so renaming the field breaks every call.
		/// </summary>
		public AuthHeader AuthHeaderValue;
		
		public WebServiceProxy(string url)
		{
			// Url is inherited from SoapHttpClientProtocol, and every call below is sent to this
			// endpoint.
			this.Url = url;
		}
		
		/// <summary>
		/// The compression extension wraps the request and response streams of this call; the SOAP
		/// action and namespaces must match the server's, or the call fails.
		/// </summary>
		[global::Common.Synchronization.Common.CompressionSoapExtensionAttribute()]
		[System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ApplyChanges", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public global::Common.Synchronization.Common.SyncContextSurrogate ApplyChanges(SyncGroupMetadata groupMetaData, string changeSet, SyncSession syncSession) {
            // Invoke serializes the array in parameter order, so the elements must stay in the
            // same order as the method's parameters; results[0] holds the return value.
            object[] results = this.Invoke("ApplyChanges", new object[] {
						groupMetaData,
						changeSet,
						syncSession});
			return ((global::Common.Synchronization.Common.SyncContextSurrogate)(results[0]));
		}
		
		/// <summary>
		/// Starts the call without blocking; the IAsyncResult given to the callback must be passed
		/// to EndApplyChanges to get the result.
		/// </summary>
		public System.IAsyncResult BeginApplyChanges(SyncGroupMetadata groupMetaData, string changeSet, SyncSession syncSession, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("ApplyChanges", new object[] {
						groupMetaData,
						changeSet,
						syncSession}, callback, asyncState);
		}
		
		/// <summary>
		/// EndInvoke waits if the call has not finished and rethrows any SOAP fault or transport
		/// error raised during it.
		/// </summary>
		public global::Common.Synchronization.Common.SyncContextSurrogate EndApplyChanges(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((global::Common.Synchronization.Common.SyncContextSurrogate)(results[0]));
		}
		
		[global::Common.Synchronization.Common.CompressionSoapExtensionAttribute()]
		[System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetChanges", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public global::Common.Synchronization.Common.SyncContextSurrogate GetChanges(SyncGroupMetadata groupMetaData, SyncSession syncSession) {
			// Same pattern as ApplyChanges, but without a change set: only the metadata and
			// session are sent.
			object[] results = this.Invoke("GetChanges", new object[] {
                        groupMetaData,
                        syncSession});
			return ((global::Common.Synchronization.Common.SyncContextSurrogate)(results[0]));
		}
		
		public System.IAsyncResult BeginGetChanges(SyncGroupMetadata groupMetaData, SyncSession syncSession, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("GetChanges", new object[] {
                        groupMetaData,
                        syncSession}, callback, asyncState);
		}
		
		public global::Common.Synchronization.Common.SyncContextSurrogate EndGetChanges(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((global::Common.Synchronization.Common.SyncContextSurrogate)(results[0]));
		}
		
		[global::Common.Synchronization.Common.CompressionSoapExtensionAttribute()]
		[System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetSchema", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public SyncSchema GetSchema(string[] tableNames, SyncSession syncSession) {
			// The table names are serialized as an XML array, and the reply is cast to SyncSchema.
			object[] results = this.Invoke("GetSchema", new object[] {
						tableNames,
						syncSession});
			return ((SyncSchema)(results[0]));
		}
		
		public System.IAsyncResult BeginGetSchema(string[] tableNames, SyncSession syncSession, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("GetSchema", new object[] {
						tableNames,
						syncSession}, callback, asyncState);
		}
		
		public SyncSchema EndGetSchema(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((SyncSchema)(results[0]));
		}
		
		[global::Common.Synchronization.Common.CompressionSoapExtensionAttribute()]
		[System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetServerInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public SyncServerInfo GetServerInfo(SyncSession syncSession)
        {
			// Sends only the session, and the reply is cast to SyncServerInfo.
			object[] results = this.Invoke("GetServerInfo", new object[] {
						syncSession});
			return ((SyncServerInfo)(results[0]));
		}
		
		public System.IAsyncResult BeginGetServerInfo(SyncSession syncSession, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("GetServerInfo", new object[] {
						syncSession}, callback, asyncState);
		}
		
		public SyncServerInfo EndGetServerInfo(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((SyncServerInfo)(results[0]));
		}
		
		[global::Common.Synchronization.Common.CompressionSoapExtensionAttribute()]
		[System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetSyncInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public global::Common.Synchronization.Common.SyncInfo GetSyncInfo(SyncSession syncSession)
        {
            // Sends only the session, and the reply is cast to SyncInfo.
            object[] results = this.Invoke("GetSyncInfo", new object[] {
                        syncSession});
			return ((global::Common.Synchronization.Common.SyncInfo)(results[0]));
		}
		
		public System.IAsyncResult BeginGetSyncInfo(SyncSession syncSession, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("GetSyncInfo", new object[] {
						syncSession}, callback, asyncState);
		}
		
		public global::Common.Synchronization.Common.SyncInfo EndGetSyncInfo(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((global::Common.Synchronization.Common.SyncInfo)(results[0]));
		}
	}
	
	/// <summary>
	/// Serialized as a SOAP header element in the same namespace as the operations, with both
	/// fields written as child elements.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://tempuri.org/", IsNullable=false)]
	public class AuthHeader : System.Web.Services.Protocols.SoapHeader {
		
		public string Username;
		
		public string Password;
	}
}
