using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms.Design;
using EnvDTE;
using STypes = System.Collections.Generic;

namespace iAnywhere.UltraLite
{
    /// <summary>
    /// The base designer that supports the visual design aspect for the database name Parms.
    /// </summary>
    internal class DatabaseNameParmsDesigner : ComponentDesigner
    {

        /// <summary>
        /// Defines the Win32 API call to get the Running Object Table.
        /// </summary>
        [DllImport( "ole32.dll" )] [CLSCompliant( false )]
        internal static extern uint GetRunningObjectTable(
            UInt32 res,
            out UCOMIRunningObjectTable ROT );

        /// <summary>
        /// Defines the Win32 API call to get the name binding context for a file.
        /// </summary>
        [DllImport( "ole32.dll" )] [CLSCompliant( false )]
        internal static extern uint CreateBindCtx(
            uint res,
            out UCOMIBindCtx ctx );

        /// <summary>
        /// Intializes the designer.
        /// </summary>
        public override void Initialize( IComponent c )
        {
            // Base initialization has to run first so the designer is bound to the component
            // before defaults are written into it.
            base.Initialize( c );
            // Exceptions are swallowed so that a failed defaults lookup never stops the component
            // from being placed.
            try
            {
                // We have the current control in c
                // get some defaults from the project
                GetDesignerDefaults( ( DatabaseNameParms )c );
            }
            catch ( Exception )
            { ; }
        }

        /// <summary>
        /// Finds the 'DTE' for the ultralite invocation at design-time.
        /// </summary>
        internal static DTE GetCurrentDTE()
        {
            // IMPORTANT!  The following code gets the currently active instance
            //    of Visual Studio.  Although the current process has a handle
            //    to the *devenv.exe*, it is the handle of the process in which
            //    the designer is running, not the desired instance of VS.
            // Because of this, we need to enumerate over all running instances
            //    of VS *in this debug session*

            DTE dte = null;
            UCOMIRunningObjectTable rot;
            uint result = GetRunningObjectTable( 0, out rot );
            if ( result == 0 )
            {
                UCOMIEnumMoniker monikerEnumerator;
                rot.EnumRunning( out monikerEnumerator );
                if ( monikerEnumerator != null )
                {
                    // Only the first 100 running-table entries are fetched in one call, so a
                    // matching Visual Studio entry beyond that batch is not found and null is
                    // returned.
                    UCOMIMoniker[] monikers = new UCOMIMoniker[100];
                    int fetched = 0;
                    monikerEnumerator.Next( 100, monikers, out fetched );
                    string displayName;
                    UCOMIBindCtx bindCtx;
                    result = CreateBindCtx( 0, out bindCtx );
                    System.Diagnostics.Process thisProcess = System.Diagnostics.Process.GetCurrentProcess();
                    // The entry must carry this process id in its display name; entries for other
                    // Visual Studio instances, or under another version prefix, are passed over.
                    string formatter = "VisualStudio.DTE.7.1:" + thisProcess.Id.ToString();
                    int i;
                    for ( i = 0; i < fetched; i++ )
                    {
                        // The bind context comes from the call above, and its result code is not
                        // checked before the context is used here.
                        monikers[i].GetDisplayName( bindCtx, null, out displayName );
                        if ( displayName.IndexOf( formatter ) != -1 )
                        {
                            object obj;
                            rot.GetObject( monikers[i], out obj );
                            // The first entry whose display name contains the formatter wins; any
                            // later matches are ignored.
                            dte = (DTE)obj;
                            return dte;
                        }
                    }
                }
            }
            // Null is returned when the table cannot be fetched, the enumerator is null, or
            // nothing matches, and callers must check for that.
            return dte;
        }

        /// <summary>
        /// Gets the current project from the Visual Studio designer from the Visual Studio DTE object.
        /// </summary>
        internal static Project GetCurrentProject( DTE dte )
        {
            Project p = null;
            if ( dte != null )
                if ( dte.Solution.Count > 0 )
                    if ( dte.Solution.Projects.Count > 0 )
                    {
                        // Without an active document no project can be matched, and null is
                        // returned even when the solution has projects.
                        Document dataSet = dte.ActiveDocument;
                        if ( dataSet != null )
                        {
                            Project project = null;
                            ProjectItem projectItem;
                            int projectCount;
                            // The automation collections used here are 1-based, so both loops run
                            // from 1 through Count inclusive.
                            for ( projectCount = 1; projectCount <= dte.Solution.Projects.Count; projectCount++ )
                            {
                                // get a project to work with
                                project = dte.Solution.Projects.Item( projectCount );
                                // enumerate the project items of the project
                                for ( int itemCount = 1; itemCount <= project.ProjectItems.Count; itemCount++ )
                                {
                                    projectItem = project.ProjectItems.Item( itemCount );
                                    // Only the first file name of each top-level project item is
                                    // compared, so a document nested below another item never
                                    // matches its project.
                                    string name = projectItem.get_FileNames( 1 );
                                    // if we found the opened dataset
                                    if ( name.Equals( dataSet.FullName ) )
                                    {
                                        p = project;
                                        return p;
                                    }

                                }
                            }
                        }
                    }
            return p;
        }

        /// <summary>
        /// Gets the designer defaults.
        /// </summary>
        /// <param name="dbnp">The DatabaseNameParms object.</param>
        internal void GetDesignerDefaults( DatabaseNameParms dbnp )
        {
            // Any failure, including a missing project property, leaves the component's paths
            // unchanged rather than breaking component placement.
            try
            {
                DTE dte = DatabaseNameParmsDesigner.GetCurrentDTE();
                if ( dte != null )
                {
                    Project project = DatabaseNameParmsDesigner.GetCurrentProject( dte );
                    if ( project != null )
                    {
                        string fName = project.Properties.Item( "OutputFileName" ).Value.ToString();
                        // Only the text before the first dot is kept, so an output name like
                        // "My.App.exe" gives "My", not "My.App".
                        string shortFName = fName.Split( new char[] { '.' } )[0];
                        string fullPath = project.Properties.Item( "FullPath" ).Value.ToString();
                        // For example, a full path of C:\Proj\ and an output name of App.exe give
                        // C:\Proj\App, and then C:\Proj\App.udb below.
                        fullPath = Path.Combine(fullPath,shortFName);
                        // generate parms automatically for the user!
                        dbnp.DatabaseOnDesktop = fullPath + ".udb";
                        dbnp.DatabaseOnCE = "";
                    }
                    // The released object is the one taken from the running table; failures before
                    // this line skip the release because the catch below swallows them.
                    Marshal.ReleaseComObject( dte );
                }
            }
            catch ( Exception )
            { ; }
        }
    }

    /// <summary>
    /// The base designer that supports the visual design aspect for the connection Parms.
    /// </summary>
    internal class ConnectionParmsDesigner : DatabaseNameParmsDesigner
    {

        /// <summary>
        /// Intializes the designer.
        /// </summary>
        public override void Initialize( IComponent c )
        {
            base.Initialize( c );
        }
    }

    /// <summary>
    /// The base designer that supports the visual design aspect for the database Create Parms.
    /// </summary>
    internal class CreateParmsDesigner : ConnectionParmsDesigner
    {

        /// <summary>
        /// Intializes the designer.
        /// </summary>
        public override void Initialize( IComponent c )
        {
            // This has to run first, because the base chain fills DatabaseOnDesktop, which the
            // schema path below is derived from.
            base.Initialize( c );
            
            // Get the CreateParms object from the designer
            CreateParms dbch = (CreateParms)c;
            string filename;
            // Unlike the base designer, this is outside a try, so a null DatabaseOnDesktop or a
            // component that is not CreateParms throws from Initialize.
            filename = dbch.DatabaseOnDesktop;
            // The search looks for the last ".udb" anywhere in the string, not only at its end; an
            // index of 0 is treated as no match.
            int index = filename.LastIndexOf(".udb");
            if (index > 0)
            {
                // For example, C:\Proj\App.udb becomes C:\Proj\App.usm; a path with no ".udb" is
                // used as the schema path unchanged.
                filename = filename.Remove(index, 4) + ".usm";
            }
            // The device-side schema path is always cleared, matching DatabaseOnCE being cleared
            // in the base designer.
            dbch.Schema.SchemaOnCE = "";
            dbch.Schema.SchemaOnDesktop = filename;
        }
    }


    /// <summary>
    /// The required designer to support the visual design aspect of Schema Parms.
    /// </summary>
    internal class SchemaParmsDesigner : ComponentDesigner
    {

        /// <summary>
        /// Intializes the designer.
        /// </summary>
        public override void Initialize( IComponent c )
        {
            base.Initialize( c );
            try
            {
                // We have the current control in c
                // get some defaults from the project
                GetDesignerDefaults( ( SchemaParms )c );
            }
            catch ( Exception )
            { ; }
        }

        /// <summary>
        /// Gets the designer defaults.
        /// </summary>
        /// <param name="sp">The sp.</param>
        internal void GetDesignerDefaults( SchemaParms sp )
        {
            try
            {
                DTE dte = DatabaseNameParmsDesigner.GetCurrentDTE();
                if ( dte != null )
                {
                    Project project = DatabaseNameParmsDesigner.GetCurrentProject( dte );
                    if ( project != null )
                    {
                        // This repeats the base designer's derivation, but with the schema
                        // extension: App.exe under C:\Proj\ gives C:\Proj\App.usm.
                        string fName = project.Properties.Item( "OutputFileName" ).Value.ToString();
                        string shortFName = fName.Split( new char[] { '.' } )[0];
                        string fullPath = project.Properties.Item( "FullPath" ).Value.ToString();
                        fullPath = Path.Combine(fullPath,shortFName);
                        // generate parms automatically for the user!
                        sp.SchemaOnDesktop = fullPath + ".usm";
                        sp.SchemaOnCE = "";
                    }
                    Marshal.ReleaseComObject( dte );
                }
            }
            catch ( Exception )
            { ; }
        }
    }

    /// <summary>
    /// A schema TypeConverter that allows editing of SchemaParms in the property grid
    /// and the automatic serialization of them to Non-visual controls.
    /// </summary>
    internal class SchemaParmsConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Returns whether this converter can convert an object to the given destination type using
        /// the context.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A Type that represents the type you want to convert to.</param>
        public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
        {
            if ( destinationType == typeof( SchemaParms ) )
            {
                return true;
            }
            // Accepting InstanceDescriptor lets the designer serializer write the schema settings
            // out as a constructor call in generated code.
            if ( destinationType == typeof( InstanceDescriptor ) )
            {
                return true;
            }
            return base.CanConvertTo( context, destinationType );
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="culture">The CultureInfo to use as the current culture.</param>
        /// <param name="value">The Object to convert.</param>
        /// <param name="destinationType">The Type to convert the value parameter to.</param>
        public override Object ConvertTo(ITypeDescriptorContext context,
            System.Globalization.CultureInfo culture, Object value, Type destinationType)
        {
            // String conversion relies on SchemaParms.ToString for the text shown in the property
            // grid.
            if ( destinationType == typeof( String ) && value is SchemaParms )
            {
                return value.ToString();
            }
            if ( destinationType == typeof( InstanceDescriptor ) && value is SchemaParms )
            {
                SchemaParms schema = value as SchemaParms;
                // The lookup needs a public three-string constructor on SchemaParms; the argument
                // order below must match its parameter order.
                ConstructorInfo constructor = typeof( SchemaParms ).GetConstructor(
                    new Type[] { typeof( String ), typeof( String ), typeof( String ) } );
                // The arguments are the device path, then the desktop path, then the additional
                // parms.
                return new InstanceDescriptor( constructor, new Object[] 
                        { schema.SchemaOnCE, schema.SchemaOnDesktop, schema.AdditionalParms } );
            }
            return base.ConvertTo( context, culture, value, destinationType );
        }

        /// <summary>
        /// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="sourceType">A Type that represents the type you want to convert from.</param>
        public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
        {
            // This should likely never get called because we would have to allow deserialization 
            // of reflected code back from the designer.  This opens up big security flaws which we
            // don't want to do.
            return false;
        }

    }
}
