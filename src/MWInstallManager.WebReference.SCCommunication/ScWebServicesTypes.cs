// The Service Center web reference's generated types that both proxies of ScWebServices use:
// ScWebServices (SoapHttpClientProtocol) and ScWebServicesWse (WSE 3.0).
using System;
using System.ComponentModel;
using System.Data;
using System.Xml.Serialization;

namespace MWInstallManager.WebReference.SCCommunication
{
    /// <summary>
    /// An XML-serializable type with no members. XmlType puts its XML type name, the class name,
    /// into the Service Center namespace that the other types here share. With no public members,
    /// XmlSerializer writes no child elements for it.
    /// </summary>
    [XmlType(Namespace = "http://www.quaveno.com/managedworkplace/servicecenter/3.0/")]
    public class SiteInfoToken
    {
    }

    /// <summary>
    /// Follows the same pattern as SiteInfoToken: only the type name and namespace take part in
    /// serialization.
    /// </summary>
    [XmlType(Namespace = "http://www.quaveno.com/managedworkplace/servicecenter/3.0/")]
    public class SiteContactInfoToken
    {
    }

    /// <summary>
    /// Also has no members. It is the Result type of PostSiteData and CheckSiteStatus below, so
    /// those results carry no fields to read.
    /// </summary>
    [XmlType(Namespace = "http://www.quaveno.com/managedworkplace/servicecenter/3.0/")]
    public class CommunicationStatus
    {
    }

    /// <summary>
    /// Each delegate is the handler type for the completion of one asynchronous Service Center
    /// call. Calls that return no value, such as PostOMData, pass the plain
    /// AsyncCompletedEventArgs, which holds only Error, Cancelled and UserState. Calls with a
    /// return value pass the typed subclass declared below.
    /// </summary>
    public delegate void PostOMDataCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    /// <summary>
    /// PostOMData1 has its own delegate type. A method matching the signature fits both delegates,
    /// but an instance of one delegate type cannot be assigned to the other.
    /// </summary>
    public delegate void PostOMData1CompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    /// <summary>
    /// GetFile and GetFile1 both carry byte[] results but use distinct args classes. A single
    /// method whose second parameter is ScCompletedEventArgs&lt;byte[]&gt; can still be bound to
    /// both, because method group conversion allows a less derived parameter type.
    /// </summary>
    public delegate void GetFileCompletedEventHandler(object sender, GetFileCompletedEventArgs e);
    public delegate void GetFile1CompletedEventHandler(object sender, GetFile1CompletedEventArgs e);
    /// <summary>
    /// GetSCSerialNumber's result is a Guid, a value type, so Result unboxes it and throws if the
    /// stored element is null.
    /// </summary>
    public delegate void GetSCSerialNumberCompletedEventHandler(object sender, GetSCSerialNumberCompletedEventArgs e);
    /// <summary>
    /// GetOMCommands returns an array of DataSets, while GetOMCommandsCompressed returns a byte
    /// array instead.
    /// </summary>
    public delegate void GetOMCommandsCompletedEventHandler(object sender, GetOMCommandsCompletedEventArgs e);
    public delegate void GetOMCommandsCompressedCompletedEventHandler(object sender, GetOMCommandsCompressedCompletedEventArgs e);
    public delegate void GetOMSiteStatusCompletedEventHandler(object sender, GetOMSiteStatusCompletedEventArgs e);
    public delegate void GetVpnRequestCompletedEventHandler(object sender, GetVpnRequestCompletedEventArgs e);
    public delegate void SetVpnStatusCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    /// <summary>
    /// IsOnLine, GetVpnRequest, RemoteObjectOnline and ReportOMInstallResult all complete with a
    /// bool result.
    /// </summary>
    public delegate void IsOnLineCompletedEventHandler(object sender, IsOnLineCompletedEventArgs e);
    public delegate void PostSiteStatusCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    /// <summary>
    /// The registration calls complete with an SCRegistrationResponse: PostNewSite, PostNewSite1
    /// and PostNewSite2, PostNewLA, ReRegisterSite and ReRegisterSite1, and the two Get...Info
    /// calls.
    /// </summary>
    public delegate void PostNewSiteCompletedEventHandler(object sender, PostNewSiteCompletedEventArgs e);
    public delegate void PostNewSite1CompletedEventHandler(object sender, PostNewSite1CompletedEventArgs e);
    public delegate void PostNewLACompletedEventHandler(object sender, PostNewLACompletedEventArgs e);
    public delegate void ReRegisterSiteCompletedEventHandler(object sender, ReRegisterSiteCompletedEventArgs e);
    public delegate void ReRegisterSite1CompletedEventHandler(object sender, ReRegisterSite1CompletedEventArgs e);
    public delegate void GetSiteContactInfoCompletedEventHandler(object sender, GetSiteContactInfoCompletedEventArgs e);
    public delegate void GetSiteInfoCompletedEventHandler(object sender, GetSiteInfoCompletedEventArgs e);
    public delegate void PostNewSite2CompletedEventHandler(object sender, PostNewSite2CompletedEventArgs e);
    public delegate void UpdateMWExpertSystemCommPortCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void PostOMInstallInfoCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void PostOMInstallInfo1CompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void PostOMUninstalledCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void PostOMScanningStatusCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void PostMBSAScanningStatusCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void PostOMSettingsCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void RemoteObjectOnlineCompletedEventHandler(object sender, RemoteObjectOnlineCompletedEventArgs e);
    public delegate void PostNewLicenseExpirationDateCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    /// <summary>
    /// PostSiteData and CheckSiteStatus complete with a CommunicationStatus, which has no members.
    /// </summary>
    public delegate void PostSiteDataCompletedEventHandler(object sender, PostSiteDataCompletedEventArgs e);
    public delegate void CheckSiteStatusCompletedEventHandler(object sender, CheckSiteStatusCompletedEventArgs e);
    public delegate void ClearSCEAlertCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void AMTPowerRequestCompletedCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void GetPrimaryCompanyLogoCompletedEventHandler(object sender, GetPrimaryCompanyLogoCompletedEventArgs e);
    public delegate void GetMWCommunicationsSettingsCompletedEventHandler(object sender, GetMWCommunicationsSettingsCompletedEventArgs e);
    /// <summary>
    /// GetOMInstaller, GetOMUpgrade, GetOMUpgradeInstaller and GetOMLBrandingData all return raw
    /// bytes as byte[].
    /// </summary>
    public delegate void GetOMInstallerCompletedEventHandler(object sender, GetOMInstallerCompletedEventArgs e);
    public delegate void ReportOMInstallResultCompletedEventHandler(object sender, ReportOMInstallResultCompletedEventArgs e);
    public delegate void GetOMUpgradeCompletedEventHandler(object sender, GetOMUpgradeCompletedEventArgs e);
    public delegate void GetOMUpgradeInstallerCompletedEventHandler(object sender, GetOMUpgradeInstallerCompletedEventArgs e);
    public delegate void GetOMLBrandingDataCompletedEventHandler(object sender, GetOMLBrandingDataCompletedEventArgs e);

    /// <summary>Result of an asynchronous call: the operation's return value, results[0].</summary>
    public abstract class ScCompletedEventArgs<TResult> : AsyncCompletedEventArgs
    {
        /// <summary>
        /// Holds the values the completed call returned, stored as given without copying. Only
        /// index 0 is ever read, and only by Result.
        /// </summary>
        private readonly object[] results;

        /// <summary>
        /// The constructor is internal, so only code in this assembly creates these args. The
        /// exception and cancelled arguments feed the base's Error and Cancelled, which Result
        /// checks before reading.
        /// </summary>
        internal ScCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            // A null array is accepted here. It only fails when Result reads index 0 of a call
            // that had no error and was not cancelled.
            this.results = results;
        }

        /// <summary>
        /// Reads the call's return value with its type. For example, IsOnLineCompletedEventArgs
        /// built with results { true } and no error gives Result == true.
        /// </summary>
        public TResult Result
        {
            get
            {
                // Throws InvalidOperationException when the call was cancelled, and a
                // TargetInvocationException wrapping Error when it failed. Handlers should
                // therefore check Error and Cancelled before reading Result.
                this.RaiseExceptionIfNecessary();
                // Casts from object. For value-type results such as bool or Guid, a null or
                // differently typed element throws. For reference types such as byte[], a null
                // element comes back as null.
                return (TResult)this.results[0];
            }
        }
    }

    /// <summary>
    /// Each subclass below only fixes TResult and passes its constructor arguments unchanged to
    /// ScCompletedEventArgs. For GetFile, the result is the returned bytes as a byte[].
    /// </summary>
    public class GetFileCompletedEventArgs : ScCompletedEventArgs<byte[]>
    {
        internal GetFileCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    public class GetFile1CompletedEventArgs : ScCompletedEventArgs<byte[]>
    {
        /// <summary>
        /// Has the same shape as GetFileCompletedEventArgs but is a distinct type, matching its own
        /// delegate GetFile1CompletedEventHandler.
        /// </summary>
        internal GetFile1CompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    /// <summary>
    /// Has a Guid result, so the unboxing rule on Result applies.
    /// </summary>
    public class GetSCSerialNumberCompletedEventArgs : ScCompletedEventArgs<Guid>
    {
        internal GetSCSerialNumberCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    /// <summary>
    /// Result is the DataSet[] itself: index 0 of results holds the whole array, not its first
    /// DataSet.
    /// </summary>
    public class GetOMCommandsCompletedEventArgs : ScCompletedEventArgs<DataSet[]>
    {
        internal GetOMCommandsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    public class GetOMCommandsCompressedCompletedEventArgs : ScCompletedEventArgs<byte[]>
    {
        internal GetOMCommandsCompressedCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    public class GetOMSiteStatusCompletedEventArgs : ScCompletedEventArgs<SiteStatus>
    {
        internal GetOMSiteStatusCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    public class GetVpnRequestCompletedEventArgs : ScCompletedEventArgs<bool>
    {
        internal GetVpnRequestCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    public class IsOnLineCompletedEventArgs : ScCompletedEventArgs<bool>
    {
        internal IsOnLineCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    /// <summary>
    /// Result is an SCRegistrationResponse. A completed call can still report failure through
    /// Success and ErrorMessages, so reading Result without an exception does not by itself mean
    /// the registration succeeded.
    /// </summary>
    public class PostNewSiteCompletedEventArgs : ScCompletedEventArgs<SCRegistrationResponse>
    {
        internal PostNewSiteCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    public class PostNewSite1CompletedEventArgs : ScCompletedEventArgs<SCRegistrationResponse>
    {
        internal PostNewSite1CompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    public class PostNewLACompletedEventArgs : ScCompletedEventArgs<SCRegistrationResponse>
    {
        internal PostNewLACompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    public class ReRegisterSiteCompletedEventArgs : ScCompletedEventArgs<SCRegistrationResponse>
    {
        internal ReRegisterSiteCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    public class ReRegisterSite1CompletedEventArgs : ScCompletedEventArgs<SCRegistrationResponse>
    {
        internal ReRegisterSite1CompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    /// <summary>
    /// GetSiteContactInfo and GetSiteInfo also return SCRegistrationResponse, not the
    /// SiteContactInfoToken or SiteInfoToken types above.
    /// </summary>
    public class GetSiteContactInfoCompletedEventArgs : ScCompletedEventArgs<SCRegistrationResponse>
    {
        internal GetSiteContactInfoCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    public class GetSiteInfoCompletedEventArgs : ScCompletedEventArgs<SCRegistrationResponse>
    {
        internal GetSiteInfoCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    public class PostNewSite2CompletedEventArgs : ScCompletedEventArgs<SCRegistrationResponse>
    {
        internal PostNewSite2CompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    public class RemoteObjectOnlineCompletedEventArgs : ScCompletedEventArgs<bool>
    {
        internal RemoteObjectOnlineCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    /// <summary>
    /// CommunicationStatus has no members, so a handler can only tell whether an object came back
    /// at all.
    /// </summary>
    public class PostSiteDataCompletedEventArgs : ScCompletedEventArgs<CommunicationStatus>
    {
        internal PostSiteDataCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    public class CheckSiteStatusCompletedEventArgs : ScCompletedEventArgs<CommunicationStatus>
    {
        internal CheckSiteStatusCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    public class GetPrimaryCompanyLogoCompletedEventArgs : ScCompletedEventArgs<byte[]>
    {
        internal GetPrimaryCompanyLogoCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    /// <summary>
    /// Returns a single DataSet, unlike the array that GetOMCommands returns.
    /// </summary>
    public class GetMWCommunicationsSettingsCompletedEventArgs : ScCompletedEventArgs<DataSet>
    {
        internal GetMWCommunicationsSettingsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    public class GetOMInstallerCompletedEventArgs : ScCompletedEventArgs<byte[]>
    {
        internal GetOMInstallerCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    /// <summary>
    /// Has a bool result. As with the other value-type results, reading it after an error throws
    /// instead of giving false.
    /// </summary>
    public class ReportOMInstallResultCompletedEventArgs : ScCompletedEventArgs<bool>
    {
        internal ReportOMInstallResultCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    public class GetOMUpgradeCompletedEventArgs : ScCompletedEventArgs<byte[]>
    {
        internal GetOMUpgradeCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    public class GetOMUpgradeInstallerCompletedEventArgs : ScCompletedEventArgs<byte[]>
    {
        internal GetOMUpgradeInstallerCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    /// <summary>
    /// Has a byte[] result, as GetFile does, so a null element reaches the handler as null rather
    /// than throwing.
    /// </summary>
    public class GetOMLBrandingDataCompletedEventArgs : ScCompletedEventArgs<byte[]>
    {
        internal GetOMLBrandingDataCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }
}
