namespace MWInstallManager.OMInstallUI.Assets {
	using System.Resources;
	using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// Gives access to the strongly typed resource classes of the setup pages.
	/// </summary>
	[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
	public sealed class ResourceWrapper{

		// Reference to ResourceManager, even if it's not used, as well the defaults resource languages!
		public static ResourceManager MasterPageResourceManager = new ResourceManager( typeof( MasterPage ) );
		/// <summary>
		/// One shared instance per resource class, built by the static initializer the first time
		/// ResourceWrapper is touched. Initializers run top to bottom, so each of these fields is
		/// set after the ResourceManager declared above it. That manager looks up resources under
		/// the full name of its type in that type's assembly, and loads them only on the first
		/// lookup.
		/// </summary>
		private static MasterPage masterPage = new MasterPage();
		/// <summary>
		/// This is an instance property over a static field, so every ResourceWrapper hands out the
		/// same object. A change made through one wrapper is seen through all of them. Once the
		/// type has initialized, the property never returns null.
		/// </summary>
		public MasterPage MasterPage { get { return masterPage; } }
		
		// Reference to ResourceManager, even if it's not used, as well the defaults resource languages!
		public static ResourceManager InstallOptionsControlResourceManager = new ResourceManager( typeof( InstallOptionsControl ) );
		/// <summary>
		/// If any constructor in this list throws, the whole type fails to initialize. Every later
		/// access to ResourceWrapper then raises TypeInitializationException, not just access to
		/// that page.
		/// </summary>
		private static InstallOptionsControl installOptionsControl = new InstallOptionsControl();
		public InstallOptionsControl InstallOptionsControl { get { return installOptionsControl; } }
		
		// Reference to ResourceManager, even if it's not used, as well the defaults resource languages!
		public static ResourceManager InstallationFolderControlResourceManager = new ResourceManager( typeof( InstallationFolderControl ) );
		private static InstallationFolderControl installationFolderControl = new InstallationFolderControl();
		public InstallationFolderControl InstallationFolderControl { get { return installationFolderControl; } }
		
		// Reference to ResourceManager, even if it's not used, as well the defaults resource languages!
		public static ResourceManager OptionalComponentsControlResourceManager = new ResourceManager( typeof( OptionalComponentsControl ) );
		private static OptionalComponentsControl optionalComponentsControl = new OptionalComponentsControl();
		public OptionalComponentsControl OptionalComponentsControl { get { return optionalComponentsControl; } }
		
		// Reference to ResourceManager, even if it's not used, as well the defaults resource languages!
		public static ResourceManager ServiceAccountControlResourceManager = new ResourceManager( typeof( ServiceAccountControl ) );
		private static ServiceAccountControl serviceAccountControl = new ServiceAccountControl();
		public ServiceAccountControl ServiceAccountControl { get { return serviceAccountControl; } }
		
		// Reference to ResourceManager, even if it's not used, as well the defaults resource languages!
		public static ResourceManager CommunicationSettingsControlResourceManager = new ResourceManager( typeof( CommunicationSettingsControl ) );
		private static CommunicationSettingsControl communicationSettingsControl = new CommunicationSettingsControl();
		public CommunicationSettingsControl CommunicationSettingsControl { get { return communicationSettingsControl; } }
		
		// Reference to ResourceManager, even if it's not used, as well the defaults resource languages!
		public static ResourceManager NetworkConfigurationControlResourceManager = new ResourceManager( typeof( NetworkConfigurationControl ) );
		private static NetworkConfigurationControl networkConfigurationControl = new NetworkConfigurationControl();
		public NetworkConfigurationControl NetworkConfigurationControl { get { return networkConfigurationControl; } }
		
		// Reference to ResourceManager, even if it's not used, as well the defaults resource languages!
		public static ResourceManager PreInstallationControlResourceManager = new ResourceManager( typeof( PreInstallationControl ) );
		private static PreInstallationControl preInstallationControl = new PreInstallationControl();
		public PreInstallationControl PreInstallationControl { get { return preInstallationControl; } }
		
		// Reference to ResourceManager, even if it's not used, as well the defaults resource languages!
		public static ResourceManager RegistrationControlResourceManager = new ResourceManager( typeof( RegistrationControl ) );
		private static RegistrationControl registrationControl = new RegistrationControl();
		public RegistrationControl RegistrationControl { get { return registrationControl; } }
		
		// Reference to ResourceManager, even if it's not used, as well the defaults resource languages!
		public static ResourceManager InstallationControlResourceManager = new ResourceManager( typeof( InstallationControl ) );
		private static InstallationControl installationControl = new InstallationControl();
		public InstallationControl InstallationControl { get { return installationControl; } }
		
		// Reference to ResourceManager, even if it's not used, as well the defaults resource languages!
		public static ResourceManager FinishedControlResourceManager = new ResourceManager( typeof( FinishedControl ) );
		private static FinishedControl finishedControl = new FinishedControl();
		public FinishedControl FinishedControl { get { return finishedControl; } }
		
		// Reference to ResourceManager, even if it's not used, as well the defaults resource languages!
		public static ResourceManager ErrorsResourceManager = new ResourceManager( typeof( Errors ) );
		/// <summary>
		/// Errors follows the same pattern as the page classes: one shared instance, reached
		/// through any wrapper.
		/// </summary>
		private static Errors errors = new Errors();
		public Errors Errors { get { return errors; } }
	}
}
