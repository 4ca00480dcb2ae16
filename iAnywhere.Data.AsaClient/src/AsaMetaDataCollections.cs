/*
 * Answers ADO.NET GetSchema requests for a SQL Anywhere connection by name. It either returns
 * tables built once in the static constructor or builds a fresh table from a query on the SYS
 * catalog views. GetSchema checks the restriction count against s_RestrictionsTable and then
 * dispatches on the collection name. The catalog-backed collections go through GetSchemaData,
 * which builds a SELECT, appends a WHERE clause from the restrictions and fills the table through
 * the parent connection. Methods that need the database open the connection when it is closed and
 * close it again afterwards.
 */
namespace iAnywhere.Data.AsaClient
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Text.RegularExpressions;
    using System.Text;
    using System.Collections.Generic;

    /// <summary>
    /// Each instance belongs to one connection. The static tables are shared by every instance,
    /// while the data-source information is copied per instance so per-connection values can be
    /// written into it.
    /// </summary>
    public sealed class AsaMetaDataCollections
    {
        #region Fields

        // ADO.NET GetSchema method default values
        private const string c_ColumnKey = "Columns";
        /// <summary>
        /// Each key is the exact, case-sensitive string that the switch in GetSchema matches and
        /// that the public static properties return.
        /// </summary>
        private const string c_DataSourceInfoKey = "DataSourceInformation";
        private const string c_DataTypesKey = "DataTypes";
        private const string c_ForeignKeysKey = "ForeignKeys";
        private const string c_IndexColumnsKey = "IndexColumns";
        private const string c_IndexesKey = "Indexes";
        private const string c_MetaDataCollectionsKey = "MetaDataCollections";
        private const string c_ProcedureParametersKey = "ProcedureParameters";
        private const string c_ProceduresKey = "Procedures";
        private const string c_ReservedWordsKey = "ReservedWords";
        private const string c_RestrictionsKey = "Restrictions";
        private const string c_TablesKey = "Tables";
        private const string c_UsersKey = "Users";
        private const string c_ViewColumns = "ViewColumns";
        private const string c_ViewsKey = "Views";
        private const string c_TypeColumnName = "type";
        /// <summary>
        /// Display names for restrictions, written to the RestrictionName column of the
        /// Restrictions table; RestrictionsEnum values index into this array, so both must keep the
        /// same order.
        /// </summary>
        private static string[] c_RestrictionNames = {
                                                    "Owner",
                                                    "Table",
                                                    "Column",
                                                    "Name",
                                                    "ConstraintName",
                                                    "Parameter",
                                                    "Type",
                                                    "TableType",
                                                    "UserName",
                                                };
        private const string c_RestrictionsColumnName = "restriction";
        /// <summary>
        /// Name of the single column of the ReservedWords table.
        /// </summary>
        private const string c_ReservedColumnName = "reserved_word";
        /// <summary>
        /// Regex-escaped period, so the composite separator pattern matches a literal dot as in
        /// owner.table rather than any character.
        /// </summary>
        private const string c_CompositeIdentifierChar = @"\.";

        // Regular Expression Patterns
        private static string s_AlphabeticChars = @"[_@#$A-Za-z]";
        /// <summary>
        /// Combined with s_AlphabeticChars through c_IdentifierRegexFormat, so digits are allowed
        /// in an identifier but never as its first character.
        /// </summary>
        private static string s_DigitChars = @"[0-9]";
        /// <summary>
        /// Built in the static constructor before the DataSourceInformation row that embeds it is
        /// created.
        /// </summary>
        private static string s_IdentifierRegex;
        private const string c_IdentifierRegexFormat = "^{0}({0}|{1})*$";
        /// <summary>
        /// Body of a quoted identifier: one or more characters that are not a double quote, control
        /// character, single quote or backslash, or else a doubled single quote, or a backslash not
        /// followed by another backslash; GetDataSourceInformation wraps it in brackets or double
        /// quotes.
        /// </summary>
        private const string c_QuotedIdentifierNoQuotes = @"([^\""\x00-\x1F\'\\]|\'\'|\\(?!\\))+";
        /// <summary>
        /// Format string for the parameter marker; {0} is replaced by the parameter name.
        /// </summary>
        private const string c_ParameterMarker = "{0}";
        private static string s_ParameterMarkerPattern;
        /// <summary>
        /// Written to ParameterNameMaxLength in the data-source information row.
        /// </summary>
        private const int c_ParameterNameMaxLength = 128;
        private static string s_ParameterNamePattern;
        /// <summary>
        /// Written to StatementSeparatorPattern; a semicolon has no special meaning in a regex, so
        /// it matches literally.
        /// </summary>
        private const string c_StatementSeperator = ";";
        /// <summary>
        /// Whole string in single quotes, where an embedded quote is written twice, so 'it''s'
        /// matches and 'it's' does not.
        /// </summary>
        private const string c_StringLiteralPatternSingleQuote = @"^\'([^\']|\'\')*\'$";
        /// <summary>
        /// Same shape as the single-quote pattern but with double quotes; GetDataSourceInformation
        /// accepts it as a string literal only when quoted_identifier is off.
        /// </summary>
        private const string c_StringLiteralPatternDoubleQuote = @"^\""([^\""]|\""\"")*\""$";

        // Data types information
        private static object[][] s_BuiltInTypes =
            new object[][]
                {
         new object[] {"CHAR",1,null,
             null,"length",typeof(string),false,false,false,false,
                                     false,false,true,true,true,false,null,null,false,
                                     false,"'","'"},
         new object[] {"VARCHAR",12,null,
             null,"length",typeof(string),false,false,false,false,
                                     false,false,true,true,true,false,null,null,false,
                                     false,"'","'"},
         new object[] {"LONG VARCHAR",(int)-1,null,
             null,null,typeof(string),false,false,false,false,
                                     false,false,true,true,true,false,null,null,false,
                                     false,"'","'"},
         new object[] {"TEXT",(int)-1,null,
             null,null,typeof(string),false,false,false,false,
                                     false,false,true,true,true,false,null,null,false,
                                     false,"'","'"},
         new object[] {"UNIQUEIDENTIFIERSTR",1,null,
             null,null,typeof(string),false,false,false,true,
                                     false,false,true,true,true,false,null,null,false,
                                     false,"'","'"},
         new object[] {"XML",(int)-1,null,
             null,null,typeof(string),false,false,false,false,
                                     false,false,true,true,true,false,null,null,false,
                                     false,"'","'"},
         new object[] {"BIGINT",(int)-5,null,
             null,null,typeof(long),true,false,false,true,
                                     true,false,true,true,true,false,null,null,false,
                                     false,null,null},
         new object[] {"DECIMAL",2,null,
             null,"precision, scale",typeof(decimal),true,false,false,true,
                                     true,false,true,true,true,false,127,0,false,
                                     false,null,null},
         new object[] {"DOUBLE",8,null,
             null,null,typeof(double),false,false,false,true,
                                     false,false,true,true,true,false,null,null,false,
                                     false,null,null},
         new object[] {"FLOAT",7,null,
             null,null,typeof(float),false,false,false,true,
                                     false,false,true,true,true,false,null,null,false,
                                     false,null,null},
         new object[] {"INT",4,null,
             null,null,typeof(int),true,false,false,true,
                                     true,false,true,true,true,false,null,null,false,
                                     false,null,null},
         new object[] {"NUMERIC",2,null,
             null,"precision, scale",typeof(decimal),true,false,false,true,
                                     true,false,true,true,true,false,127,0,false,
                                     false,null,null},
         new object[] {"REAL",7,null,
             null,null,typeof(float),false,false,false,true,
                                     false,false,true,true,true,false,null,null,false,
                                     false,null,null},
         new object[] {"SMALLINT",5,null,
             null,null,typeof(short),true,false,false,true,
                                     true,false,true,true,true,false,null,null,false,
                                     false,null,null},
         new object[] {"TINYINT",(int)-6,null,
             null,null,typeof(byte),true,false,false,true,
                                     true,false,true,true,true,false,null,null,false,
                                     false,null,null},
         new object[] {"MONEY",2,null,
             null,null,typeof(decimal),true,false,false,true,
                                     true,false,true,true,true,false,null,null,false,
                                     false,null,null},
         new object[] {"SMALLMONEY",2,null,
             null,null,typeof(decimal),true,false,false,true,
                                     true,false,true,true,true,false,null,null,false,
                                     false,null,null},
         new object[] {"BIT",(int)-7,null,
             null,null,typeof(bool),false,false,false,true,
                                     false,false,true,true,true,false,null,null,false,
                                     false,null,null},
         new object[] {"DATE",9,null,
             null,null,typeof(DateTime),false,false,false,true,
                                     false,false,true,true,true,false,null,null,false,
                                     false,"'","'"},
         new object[] {"DATETIME",11,null,
             null,null,typeof(DateTime),false,false,false,true,
                                     false,false,true,true,true,false,null,null,false,
                                     false,"'","'"},
         new object[] {"SMALLDATETIME",11,null,
             null,null,typeof(DateTime),false,false,false,true,
                                     false,false,true,true,true,false,null,null,false,
                                     false,"'","'"},
         new object[] {"TIME",10,null,
             null,null,typeof(DateTime),false,false,false,true,
                                     false,false,true,true,true,false,null,null,false,
                                     false,"'","'"},
         new object[] {"TIMESTAMP",11,null,
             null,null,typeof(DateTime),false,false,false,true,
                                     false,false,true,true,true,false,null,null,false,
                                     false,"'","'"},
         new object[] {"BINARY",(int)-2,null,
             null,"length",typeof(byte[]),false,false,false,false,
                                     false,false,true,true,true,false,null,null,false,
                                     false,null,null},
         new object[] {"LONG BINARY",(int)-4,null,
             null,null,typeof(byte[]),false,false,false,false,
                                     false,false,true,true,true,false,null,null,false,
                                     false,null,null},
         new object[] {"IMAGE",(int)-2,null,
             null,null,typeof(byte[]),false,false,false,false,
                                     false,false,true,true,true,false,null,null,false,
                                     false,null,null},
         new object[] {"UNIQUEIDENTIFIER",(int)-2,null,
             null,null,typeof(byte[]),false,false,false,true,
                                     false,false,true,true,true,false,null,null,false,
                                     false,null,null},
         new object[] {"VARBINARY",(int)-2,null,
             null,"length",typeof(byte[]),false,false,false,false,
                                     false,false,true,true,true,false,null,null,false,
                                     false,null,null},
                };

        /// <summary>
        /// Positions in c_RestrictionNames, cast to int when the Restrictions table is built.
        /// </summary>
        private enum RestrictionsEnum
        {
            Owner=0,
            Table=1,
            Column=2,
            Name=3,
            ConstraintName=4,
            Parameter=5,
            Type=6,
            TableType=7,
            UserName=8,
        }

        // Used to map restriction keys to the column names they restrict
        private static Dictionary<string, string[]> s_RestrictionsTable;

        // Datatables for stored meta data that can be copied from
        private static DataTable s_MetaDataCollections;
        /// <summary>
        /// Template with the version and quoting columns left null; each instance copies it and
        /// GetDataSourceInformation fills those columns in its own copy.
        /// </summary>
        private static DataTable s_DataSourceInformation;
        private static DataTable s_Types;
        private static DataTable s_Restrictions;
        private static DataTable s_ReservedWords;

        /// <summary>
        /// Zero-based position of the DataType column in s_Types, counting the columns in the order
        /// the static constructor adds them.
        /// </summary>
        private const int c_Types_typeColumn = 5;
        /// <summary>
        /// Zero-based position of IsCaseSensitive in s_Types; GetTypes sets it for string types
        /// when the database compares strings case-sensitively.
        /// </summary>
        private const int c_Types_caseSensitiveColumn = 8;

        // Member variables
        WeakReference _parent;
        /// <summary>
        /// Per-instance copy of s_DataSourceInformation; each call to GetDataSourceInformation
        /// overwrites row 0 of it and returns this same table.
        /// </summary>
        DataTable _dataSourceInfo;

        #endregion

        #region Properties

        /// <summary>
        /// Public collection names for GetSchema; each property returns the same constant that the
        /// switch in GetSchema compares against.
        /// </summary>
        public static string Columns
        {
            get
            {
                return c_ColumnKey;
            }
        }

        public static string DataSourceInformation
        {
            get
            {
                return c_DataSourceInfoKey;
            }
        }

        public static string DataTypes
        {
            get
            {
                return c_DataTypesKey;
            }
        }

        public static string ForeignKeys
        {
            get
            {
                return c_ForeignKeysKey;
            }
        }

        public static string IndexColumns
        {
            get
            {
                return c_IndexColumnsKey;
            }
        }

        public static string Indexes
        {
            get
            {
                return c_IndexesKey;
            }
        }

        public static string MetaDataCollections
        {
            get
            {
                return c_MetaDataCollectionsKey;
            }
        }

        public static string ProcedureParameters
        {
            get
            {
                return c_ProcedureParametersKey;
            }
        }

        public static string Procedures
        {
            get
            {
                return c_ProceduresKey;
            }
        }

        public static string ReservedWords
        {
            get
            {
                return c_ReservedWordsKey;
            }
        }

        public static string Restrictions
        {
            get
            {
                return c_RestrictionsKey;
            }
        }

        public static string Tables
        {
            get
            {
                return c_TablesKey;
            }
        }

        public static string Users
        {
            get
            {
                return c_UsersKey;
            }
        }

        public static string ViewColumns
        {
            get
            {
                return c_ViewColumns;
            }
        }

        public static string Views
        {
            get
            {
                return c_ViewsKey;
            }
        }

        #endregion

        /// <summary>
        /// Builds every shared table once, in dependency order: the regex strings come first
        /// because the data-source row embeds them, and s_RestrictionsTable is filled before
        /// AddRestrictionTableRow reads it for the default values.
        /// </summary>
        static AsaMetaDataCollections()
        {
            int j;
            int i;

            // Compute Regular Expressions
            s_IdentifierRegex = String.Format(c_IdentifierRegexFormat, s_AlphabeticChars, s_DigitChars);
            // Parameter names and parameter markers are checked with the same pattern as plain
            // identifiers.
            s_ParameterNamePattern = s_IdentifierRegex;
            s_ParameterMarkerPattern = s_IdentifierRegex;

            // Restrictions Table
            // Maps Restrictions keys to the columns the restrictions apply to
            s_RestrictionsTable = new Dictionary<string,string[]>();
            // Key is a collection name; the value lists, by restriction position, the catalog
            // column each restriction filters in AddRestrictions. It is null for collections that
            // take no restrictions, and CheckRestrictions reads its length as the required
            // restriction count.
            s_RestrictionsTable[Columns] =
                new string[] { "name", "table_name", "column_name" };
            s_RestrictionsTable[DataSourceInformation] = null;
            s_RestrictionsTable[DataTypes] = null;
            s_RestrictionsTable[ForeignKeys] =
                new string[] { "name", "table_name", "column_name" };
            s_RestrictionsTable[IndexColumns] =
                new string[] { "name", "table_name", "index_name", "column_name" };
            s_RestrictionsTable[Indexes] =
                new string[] { "name", "table_name", "index_name" };
            s_RestrictionsTable[MetaDataCollections] = null;
            s_RestrictionsTable[ProcedureParameters] =
                new string[] { "name", "proc_name", "parm_name" };
            s_RestrictionsTable[Procedures] =
                new string[] { "name", "proc_name" };
            s_RestrictionsTable[ReservedWords] = null;
            s_RestrictionsTable[Restrictions] = null;
            s_RestrictionsTable[Tables] =
                new string[] { "name", "table_name", "table_type" };
            s_RestrictionsTable[Users] =
                new string[] { "name" };
            s_RestrictionsTable[ViewColumns] =
                new string[] { "vcreator", "viewname", "column_name" };
            s_RestrictionsTable[Views] =
                new string[] { "vcreator", "viewname" };


            #region s_DataSourceTable Initialization

            // Metadata Collections Datatable
            s_MetaDataCollections = new DataTable(c_MetaDataCollectionsKey);
            s_MetaDataCollections.Columns.Add(DbMetaDataColumnNames.CollectionName);
            s_MetaDataCollections.Columns.Add(DbMetaDataColumnNames.NumberOfRestrictions);
            s_MetaDataCollections.Columns.Add(DbMetaDataColumnNames.NumberOfIdentifierParts);
            // Each row holds the collection name, the number of restrictions and the number of
            // identifier parts. The restriction counts match the array lengths in
            // s_RestrictionsTable, for example 3 for Columns and 1 for Users.
            s_MetaDataCollections.Rows.Add(new object[] { c_ColumnKey, 3, 3 });
            s_MetaDataCollections.Rows.Add(new object[] { c_DataSourceInfoKey, 0, 0 });
            s_MetaDataCollections.Rows.Add(new object[] { c_DataTypesKey, 0, 0 });
            s_MetaDataCollections.Rows.Add(new object[] { c_ForeignKeysKey, 3, 2 });
            s_MetaDataCollections.Rows.Add(new object[] { c_IndexColumnsKey, 4, 3 });
            s_MetaDataCollections.Rows.Add(new object[] { c_IndexesKey, 3, 2 });
            s_MetaDataCollections.Rows.Add(new object[] { c_MetaDataCollectionsKey, 0, 0 });
            s_MetaDataCollections.Rows.Add(new object[] { c_ProcedureParametersKey, 3, 1 });
            s_MetaDataCollections.Rows.Add(new object[] { c_ReservedWordsKey, 0, 0 });
            s_MetaDataCollections.Rows.Add(new object[] { c_ProceduresKey, 2, 2 });
            s_MetaDataCollections.Rows.Add(new object[] { c_ReservedWordsKey, 0, 0 });
            s_MetaDataCollections.Rows.Add(new object[] { c_RestrictionsKey, 0, 0 });
            s_MetaDataCollections.Rows.Add(new object[] { c_TablesKey, 3, 2 });
            s_MetaDataCollections.Rows.Add(new object[] { c_UsersKey, 1, 1 });
            s_MetaDataCollections.Rows.Add(new object[] { c_ViewColumns, 3, 3 });
            s_MetaDataCollections.Rows.Add(new object[] { c_ViewsKey, 2, 2 });

            // DataSourceInformation Datatable
            s_DataSourceInformation = new DataTable(c_DataSourceInfoKey);
            s_DataSourceInformation.Columns.Add(DbMetaDataColumnNames.CompositeIdentifierSeparatorPattern);
            s_DataSourceInformation.Columns.Add(DbMetaDataColumnNames.DataSourceProductName);
            s_DataSourceInformation.Columns.Add(DbMetaDataColumnNames.DataSourceProductVersion);
            s_DataSourceInformation.Columns.Add(DbMetaDataColumnNames.DataSourceProductVersionNormalized);
            s_DataSourceInformation.Columns.Add(DbMetaDataColumnNames.GroupByBehavior);
            s_DataSourceInformation.Columns.Add(DbMetaDataColumnNames.IdentifierPattern);
            s_DataSourceInformation.Columns.Add(DbMetaDataColumnNames.IdentifierCase);
            s_DataSourceInformation.Columns.Add(DbMetaDataColumnNames.OrderByColumnsInSelect);
            s_DataSourceInformation.Columns.Add(DbMetaDataColumnNames.ParameterMarkerFormat);
            s_DataSourceInformation.Columns.Add(DbMetaDataColumnNames.ParameterMarkerPattern);
            s_DataSourceInformation.Columns.Add(DbMetaDataColumnNames.ParameterNameMaxLength);
            s_DataSourceInformation.Columns.Add(DbMetaDataColumnNames.ParameterNamePattern);
            s_DataSourceInformation.Columns.Add(DbMetaDataColumnNames.QuotedIdentifierPattern);
            s_DataSourceInformation.Columns.Add(DbMetaDataColumnNames.QuotedIdentifierCase);
            s_DataSourceInformation.Columns.Add(DbMetaDataColumnNames.StatementSeparatorPattern);
            s_DataSourceInformation.Columns.Add(DbMetaDataColumnNames.StringLiteralPattern);
            s_DataSourceInformation.Columns.Add(DbMetaDataColumnNames.SupportedJoinOperators);
            // The values follow the column order added above. The two version columns and the
            // quoted-identifier and string-literal patterns stay null here, because they depend on
            // the server and the connection and are filled by GetDataSourceInformation.
            s_DataSourceInformation.Rows.Add(
                new object[] {
                        c_CompositeIdentifierChar,
                        "SQL Anywhere",
                        null,
                        null,
                        GroupByBehavior.MustContainAll,
                        new Regex(s_IdentifierRegex),
                        IdentifierCase.Insensitive,
                        false,
                        c_ParameterMarker,
                        new Regex(s_ParameterMarkerPattern),
                        c_ParameterNameMaxLength,
                        new Regex(s_ParameterNamePattern),
                        null,
                        IdentifierCase.Insensitive,
                        c_StatementSeperator,
                        null,
                        SupportedJoinOperators.Inner | SupportedJoinOperators.LeftOuter | SupportedJoinOperators.RightOuter | SupportedJoinOperators.FullOuter
                    });

            // Types Datatable
            s_Types = new DataTable(DataTypes);
            // Columns are added in the same order as the values in each s_BuiltInTypes row,
            // because rows are added positionally; c_Types_typeColumn and
            // c_Types_caseSensitiveColumn also depend on this order.
            s_Types.Columns.Add(DbMetaDataColumnNames.TypeName);
            s_Types.Columns.Add(DbMetaDataColumnNames.ProviderDbType);
            s_Types.Columns.Add(DbMetaDataColumnNames.ColumnSize, typeof(int));
            s_Types.Columns.Add(DbMetaDataColumnNames.CreateFormat);
            s_Types.Columns.Add(DbMetaDataColumnNames.CreateParameters);
            s_Types.Columns.Add(DbMetaDataColumnNames.DataType, typeof(Type));
            s_Types.Columns.Add(DbMetaDataColumnNames.IsAutoIncrementable, typeof(bool));
            s_Types.Columns.Add(DbMetaDataColumnNames.IsBestMatch, typeof(bool));
            s_Types.Columns.Add(DbMetaDataColumnNames.IsCaseSensitive, typeof(bool));
            s_Types.Columns.Add(DbMetaDataColumnNames.IsFixedLength, typeof(bool));
            s_Types.Columns.Add(DbMetaDataColumnNames.IsFixedPrecisionScale, typeof(bool));
            s_Types.Columns.Add(DbMetaDataColumnNames.IsLong, typeof(bool));
            s_Types.Columns.Add(DbMetaDataColumnNames.IsNullable, typeof(bool));
            s_Types.Columns.Add(DbMetaDataColumnNames.IsSearchable, typeof(bool));
            s_Types.Columns.Add(DbMetaDataColumnNames.IsSearchableWithLike, typeof(bool));
            s_Types.Columns.Add(DbMetaDataColumnNames.IsUnsigned, typeof(bool));
            s_Types.Columns.Add(DbMetaDataColumnNames.MaximumScale, typeof(int));
            s_Types.Columns.Add(DbMetaDataColumnNames.MinimumScale, typeof(int));
            s_Types.Columns.Add(DbMetaDataColumnNames.IsConcurrencyType, typeof(bool));
            s_Types.Columns.Add(DbMetaDataColumnNames.IsLiteralSupported, typeof(bool));
            s_Types.Columns.Add(DbMetaDataColumnNames.LiteralPrefix);
            s_Types.Columns.Add(DbMetaDataColumnNames.LiteralSuffix);

            // Each s_BuiltInTypes entry supplies one value per column above, 22 in total: name,
            // provider type code, column size, create format, create parameters, .NET type, then
            // the boolean flags, scale limits and literal prefix and suffix.
            for (i = 0; i < s_BuiltInTypes.Length; i++)
            {
                s_Types.Rows.Add(s_BuiltInTypes[i]);
            }

            // Restrictions Datatable
            s_Restrictions = new DataTable(Restrictions);
            s_Restrictions.Columns.Add(DbMetaDataColumnNames.CollectionName);
            s_Restrictions.Columns.Add("RestrictionName");
            s_Restrictions.Columns.Add("RestrictionDefault");
            s_Restrictions.Columns.Add("RestrictionNumber");
            // Each call adds one row per restriction name, numbered from 1. The RestrictionDefault
            // of each row is the catalog column at the same position in s_RestrictionsTable, so
            // the order of the names here must follow that array.
            AddRestrictionTableRow(Columns, s_Restrictions.Rows,
                c_RestrictionNames[(int)RestrictionsEnum.Owner],
                c_RestrictionNames[(int)RestrictionsEnum.Table],
                c_RestrictionNames[(int)RestrictionsEnum.Column]);
            AddRestrictionTableRow(ForeignKeys, s_Restrictions.Rows,
                c_RestrictionNames[(int)RestrictionsEnum.Owner],
                c_RestrictionNames[(int)RestrictionsEnum.Table],
                c_RestrictionNames[(int)RestrictionsEnum.Column]);
            AddRestrictionTableRow(IndexColumns, s_Restrictions.Rows,
                c_RestrictionNames[(int)RestrictionsEnum.Owner],
                c_RestrictionNames[(int)RestrictionsEnum.Table],
                c_RestrictionNames[(int)RestrictionsEnum.Name],
                c_RestrictionNames[(int)RestrictionsEnum.Column]);
            AddRestrictionTableRow(Indexes, s_Restrictions.Rows,
                c_RestrictionNames[(int)RestrictionsEnum.Owner],
                c_RestrictionNames[(int)RestrictionsEnum.Table],
                c_RestrictionNames[(int)RestrictionsEnum.Name]);
            AddRestrictionTableRow(ProcedureParameters, s_Restrictions.Rows,
                c_RestrictionNames[(int)RestrictionsEnum.Owner],
                c_RestrictionNames[(int)RestrictionsEnum.Name],
                c_RestrictionNames[(int)RestrictionsEnum.Parameter]);
            AddRestrictionTableRow(Procedures, s_Restrictions.Rows,
                c_RestrictionNames[(int)RestrictionsEnum.Owner],
                c_RestrictionNames[(int)RestrictionsEnum.Name]);
            AddRestrictionTableRow(Tables, s_Restrictions.Rows,
                c_RestrictionNames[(int)RestrictionsEnum.Owner],
                c_RestrictionNames[(int)RestrictionsEnum.Table],
                c_RestrictionNames[(int)RestrictionsEnum.TableType]);
            AddRestrictionTableRow(Users, s_Restrictions.Rows,
                c_RestrictionNames[(int)RestrictionsEnum.UserName]);
            AddRestrictionTableRow(ViewColumns, s_Restrictions.Rows,
                c_RestrictionNames[(int)RestrictionsEnum.Owner],
                c_RestrictionNames[(int)RestrictionsEnum.Name],
                c_RestrictionNames[(int)RestrictionsEnum.Column]);
            AddRestrictionTableRow(Views, s_Restrictions.Rows,
                c_RestrictionNames[(int)RestrictionsEnum.Owner],
                c_RestrictionNames[(int)RestrictionsEnum.Name]);

            // Reserved Words Datatable
            s_ReservedWords = new DataTable(c_ReservedWordsKey);
            // Only one column is added, so each row below holds exactly one word.
            s_ReservedWords.Columns.Add(c_ReservedColumnName);

            // Copies every entry of ReservedWordsList.s_ReservedWords, in order, into its own row.
            for (j=0; j<ReservedWordsList.s_ReservedWords.Length; j++)
            {
                s_ReservedWords.Rows.Add(new object[] { ReservedWordsList.s_ReservedWords[j] });
            }
            #endregion
        }

        /// <summary>
        /// Takes the connection through a weak reference, so this object does not keep the
        /// connection alive.
        /// </summary>
        internal AsaMetaDataCollections(AsaConnection conn)
        {
            _parent = new WeakReference(conn);
            // Copying keeps the per-connection version and quoting values out of the shared
            // template.
            _dataSourceInfo = s_DataSourceInformation.Copy();
        }

        #region ADO.NET GetSchema internal methods

        /// <summary>
        /// Main entry point: a null collection throws ArgumentNullException, and a restriction
        /// array of the wrong length throws in CheckRestrictions before any table is built. A name
        /// that matches no case throws ArgumentException.
        /// </summary>
        internal DataTable GetSchema(string collection, string[] restrictions)
        {
            if (collection == null)
            {
                Exception e = new ArgumentNullException("collection");
                AsaTrace.Exception(e);
                throw e;
            }

            CheckParent();
            // A null restrictions array passes this check and means no filtering; the builders
            // then add no WHERE clause.
            CheckRestrictions(collection, restrictions);
            // Matching is exact and case-sensitive, so "tables" does not select the Tables
            // collection.
            switch (collection)
            {
                case c_ColumnKey:
                    return GetColumns(restrictions);
                case c_DataSourceInfoKey:
                    return GetDataSourceInformation();
                case c_DataTypesKey:
                    return GetTypes();
                case c_ForeignKeysKey:
                    return GetForeignKeys(restrictions);
                case c_IndexColumnsKey:
                    return GetIndexColumns(restrictions);
                case c_IndexesKey:
                    return GetIndexes(restrictions);
                case c_MetaDataCollectionsKey:
                    return GetMetaDataCollections();
                case c_ProcedureParametersKey:
                    return GetProcedureParameters(restrictions);
                case c_ProceduresKey:
                    return GetProcedures(restrictions);
                case c_ReservedWordsKey:
                    return GetReservedWords();
                case c_RestrictionsKey:
                    return GetRestrictionsTable();
                case c_TablesKey:
                    return GetTables(restrictions);
                case c_UsersKey:
                    return GetUsers(restrictions);
                case c_ViewColumns:
                    return GetViewColumns(restrictions);
                case c_ViewsKey:
                    return GetViews(restrictions);
            }
            // Reached only when no case returned, meaning the name is not one of the known
            // collection keys.
            Exception e2 = new ArgumentException(AsaRes.GetString(14958, collection), "collection");
            AsaTrace.Exception(e2);
            throw e2;
        }

        #endregion

        #region ADO.NET GetSchema column schema builders

        /// <summary>
        /// Writes one Restrictions row for each name in restrictionNames. The name count must not
        /// exceed the length of the collection's array in s_RestrictionsTable, because the default
        /// is read at the same index.
        /// </summary>
        private static void AddRestrictionTableRow(string key, DataRowCollection rows, params string[] restrictionNames)
        {
            string[] restrictionMap = s_RestrictionsTable[key];
            // One array is reused for every row; Rows.Add copies its values into a new DataRow, so
            // later changes to the array do not change rows already added.
            object[] restrictionRow = new object[4]; // Four collumns in the restrictions datatable
            for (int i=0; i<restrictionNames.Length; i++)
            {
                restrictionRow[0] = key;				// Collection Name
                restrictionRow[1] = restrictionNames[i];// Restriction Name
                restrictionRow[2] = restrictionMap[i];	// Restriction Default
                // Numbers start at 1, so for Tables the rows are (Tables, Owner, name, 1),
                // (Tables, Table, table_name, 2) and (Tables, TableType, table_type, 3).
                restrictionRow[3] = i + 1;				// Restriction Number
                rows.Add(restrictionRow);
            }
        }

        #endregion

        #region ADO.NET GetSchema collection retrival methods

        /// <summary>
        /// Returns the shared static table itself rather than a copy, so every caller receives the
        /// same object.
        /// </summary>
        private DataTable GetMetaDataCollections()
        {
            CheckParent();
            return s_MetaDataCollections;
        }

        private DataTable GetDataSourceInformation()
        {
            CheckParent();
            AsaConnection conn = (AsaConnection)_parent.Target;
            // The connection is opened only when it was closed, and only then is it closed again
            // at the end, so an open connection is left open.
            bool closeAtExit = (conn.State == ConnectionState.Closed);
            if (closeAtExit)
            {
                conn.Open();
            }
            string version = (string)new AsaCommand("SELECT @@version",conn).ExecuteScalar();

            // Format is M.m.b.bbb Extra_Stuff ie. 9.0.0.1205 Developer
            // Normalized Version is just M.m.b
            int firstPeriod = -1;
            // The version string is scanned once. length stops at the first space, which drops
            // trailing text, and firstPeriod records the index of the third period. For
            // "9.0.0.1205 Developer" the third period is at index 5 and the space at index 10,
            // which gives "9.0.0.1205" and "9.0.0".
            int length = version.Length;
            int numPeriods = 0;
            for(int i=0;i<version.Length;i++)
            {
                // Periods indicate start of minor version, build, etc.
                if(version[i] == '.')
                {
                    numPeriods++;
                }
                // Whitespace is the start of a Service Pack, or English Characters
                if(version[i] == ' ')
                {
                    length = i;
                    break;
                }

                // Starting portion of version number to grab...
                if(numPeriods == 3 && firstPeriod == -1)
                {
                    firstPeriod = i;
                }
            }

            // The part before the first space; the whole string if it has no space.
            _dataSourceInfo.Rows[0][DbMetaDataColumnNames.DataSourceProductVersion] =
                version.Substring(0,length);
            // Everything before the third period, that is major.minor.build.
            _dataSourceInfo.Rows[0][DbMetaDataColumnNames.DataSourceProductVersionNormalized] =
                version.Substring(0,firstPeriod);
            
            // The setting decides whether double-quoted text is read as an identifier or as a
            // string literal, so the patterns below are built per connection.
            string quotedIdentifier = (string)new AsaCommand("SELECT CONNECTION_PROPERTY ('quoted_identifier' )",conn).ExecuteScalar();
            StringBuilder quotedIdentifierPattern = new StringBuilder();
            StringBuilder stringLiteralPattern = new StringBuilder();
            // Bracketed identifiers such as [my table] are always accepted.
            quotedIdentifierPattern.Append("^\\[");
            quotedIdentifierPattern.Append(c_QuotedIdentifierNoQuotes);
            quotedIdentifierPattern.Append("\\]$");
            stringLiteralPattern.Append(c_StringLiteralPatternSingleQuote);
            // The comparison ignores case because the value is lowered first. When the setting is
            // on, "name" is a second identifier form and string literals use single quotes only.
            if(quotedIdentifier.ToLower() == "on")
            {
                quotedIdentifierPattern.Append("|^\\\"");
                quotedIdentifierPattern.Append(c_QuotedIdentifierNoQuotes);
                quotedIdentifierPattern.Append("\\\"$");
            }
            else
            {
                // When the setting is off, double-quoted text is a string literal, so the literal
                // pattern becomes single-quoted OR double-quoted.
                stringLiteralPattern.Append("|");
                stringLiteralPattern.Append(c_StringLiteralPatternDoubleQuote);
            }
            // Both patterns are rebuilt on every call, so a change of the setting on the
            // connection shows up the next time this method is called.
            _dataSourceInfo.Rows[0][DbMetaDataColumnNames.QuotedIdentifierPattern] =
                new Regex(quotedIdentifierPattern.ToString());
            _dataSourceInfo.Rows[0][DbMetaDataColumnNames.StringLiteralPattern] =
                new Regex(stringLiteralPattern.ToString());

            if(closeAtExit)
            {
                conn.Close();
            }

            return _dataSourceInfo;
        }

        /// <summary>
        /// Returns a fresh copy of the types table with IsCaseSensitive set to true on every string
        /// type when the database compares strings case-sensitively. The shared s_Types table is
        /// never changed.
        /// </summary>
        private DataTable GetTypes()
        {
            CheckParent();

            // copy the init version of the types datatable
            DataTable t = s_Types.Copy();

            // modify the datatable to reflect the case sensitivity switch of the database
            AsaConnection conn = (AsaConnection)_parent.Target;
            // As elsewhere, the connection is opened only if it was closed. Here the close is in a
            // finally block, so it also happens when the probe query throws.
            bool closeAtExit = (conn.State == System.Data.ConnectionState.Closed);

            if (closeAtExit)
            {
                conn.Open();
            }
            try
            {
                // Probe of string comparison: the query returns a row only when 'A' equals 'a',
                // which is the case in a case-insensitive database.
                AsaCommand cmd = new AsaCommand("SELECT 'A' AS x, 'a' AS y WHERE x = y", conn);

                using (AsaDataReader reader = cmd.ExecuteReader())
                {
                    bool matches =  reader.Read();
                    
                    // No row means 'A' and 'a' compared unequal, so the database is case-sensitive
                    // and string types are marked as such.
                    if (!matches)
                    {
                        foreach (DataRow r in t.Rows)
                        {
                            // The DataType column holds Type objects, so each string type is found
                            // by comparing against typeof(string); only rows whose .NET type is
                            // string change.
                            if (r[c_Types_typeColumn] == typeof(string))
                            {
                                r[c_Types_caseSensitiveColumn] = true;
                            }
                        }
                    }
                }
            }
            finally
            {
                if (closeAtExit)
                    conn.Close();
            }            

            return t;
        }

        private DataTable GetReservedWords()
        {
            CheckParent();
            return s_ReservedWords;
        }

        private DataTable GetRestrictionsTable()
        {
            CheckParent();
            return s_Restrictions;
        }

        #endregion

        #region ADO.NET GetSchema schema data builders

        /// <summary>
        /// Each builder passes its collection key, a FROM clause with the SYS catalog joins, and
        /// the columns to select. The first columns line up with the restriction columns in
        /// s_RestrictionsTable for the same key.
        /// </summary>
        private DataTable GetColumns(string[] restrictions)
        {
            return GetSchemaData(c_ColumnKey, restrictions,
                "FROM SYS.SYSUSERLIST JOIN SYS.SYSTABLE JOIN (SYS.SYSDOMAIN JOIN SYS.SYSCOLUMN)",
                "name", "table_name", "column_name", "column_id", "default", "nulls", "domain_name", "width", "scale");
        }

        /// <summary>
        /// Selects only the owner, table and column names from the joined foreign-key column
        /// catalog.
        /// </summary>
        private DataTable GetForeignKeys(string[] restrictions)
        {
            return GetSchemaData(c_ForeignKeysKey, restrictions,
                "FROM SYS.SYSUSERLIST JOIN SYS.SYSTABLE JOIN SYS.SYSCOLUMN JOIN SYS.SYSFKCOL",
                "name", "table_name", "column_name");
        }

        /// <summary>
        /// Selects the names and the order value for each column of each index.
        /// </summary>
        private DataTable GetIndexColumns(string[] restrictions)
        {
            return GetSchemaData(c_IndexColumnsKey, restrictions,
                "FROM SYS.SYSUSERLIST JOIN SYS.SYSTABLE JOIN SYS.SYSCOLUMN JOIN (SYS.SYSINDEX JOIN SYS.SYSIXCOL)",
                "name", "table_name", "index_name", "column_name", "order");
        }

        private DataTable GetIndexes(string[] restrictions)
        {
            return GetSchemaData(c_IndexesKey, restrictions,
                "FROM SYS.SYSUSERLIST JOIN SYS.SYSTABLE JOIN SYS.SYSINDEX",
                "name", "table_name", "index_name", "unique");
        }

        private DataTable GetProcedureParameters(string[] restrictions)
        {
            return GetSchemaData(c_ProcedureParametersKey, restrictions,
                "FROM SYS.SYSUSERLIST JOIN SYS.SYSPROCEDURE JOIN (SYS.SYSDOMAIN JOIN SYS.SYSPROCPARM)",
                "name", "proc_name", "parm_name", "domain_name", "parm_type", "parm_mode_in", "parm_mode_out");
        }

        private DataTable GetProcedures(string[] restrictions)
        {
            return GetSchemaData(c_ProceduresKey, restrictions,
                "FROM SYS.SYSUSERLIST JOIN SYS.SYSPROCEDURE",
                "name", "proc_name");
        }

        private DataTable GetTables(string[] restrictions)
        {
            return GetSchemaData(c_TablesKey, restrictions,
                "FROM SYS.SYSUSERLIST JOIN SYS.SYSTABLE",
                "name", "table_name", "table_type");
        }

        /// <summary>
        /// Only the user name can be restricted; the authority and group columns are returned
        /// unfiltered.
        /// </summary>
        private DataTable GetUsers(string[] restrictions)
        {
            return GetSchemaData(c_UsersKey, restrictions,
                "FROM SYS.SYSUSERLIST",
                "name", "resourceauth", "dbaauth", "scheduleauth", "user_group");
        }

        /// <summary>
        /// View collections use vcreator and viewname from SYS.SYSVIEWS, matching their entries in
        /// s_RestrictionsTable.
        /// </summary>
        private DataTable GetViewColumns(string[] restrictions)
        {
            return GetSchemaData(c_ViewColumns, restrictions,
                "FROM SYS.SYSVIEWS JOIN SYS.SYSCOLUMN",
                "vcreator", "viewname", "column_name");
        }

        private DataTable GetViews(string[] restrictions)
        {
            return GetSchemaData(c_ViewsKey, restrictions,
                "FROM SYS.SYSVIEWS",
                "vcreator", "viewname", "viewtext");
        }

        #endregion

        /// <summary>
        /// Builds an untyped result table with one column per selected name, builds the SELECT,
        /// appends the restriction filters and fills the table. For Tables with no restrictions the
        /// query is SELECT "name", "table_name", "table_type" FROM SYS.SYSUSERLIST JOIN
        /// SYS.SYSTABLE.
        /// </summary>
        private DataTable GetSchemaData(string key, string[] restrictions, string fromClause, params string[] columnNames)
        {
            DataTable dt = new DataTable(key);

            // Result columns are created in the same order as the SELECT list, because FillTable
            // copies reader values by position.
            for (int i=0; i<columnNames.Length; i++)
            {
                dt.Columns.Add(columnNames[i]);
            }

            StringBuilder query = new StringBuilder();

            // Each name is wrapped in double quotes, and a comma goes between names but not after
            // the last one.
            query.Append("SELECT ");
            for (int i=0; i<columnNames.Length; i++)
            {
                query.Append("\"");
                query.Append(columnNames[i]);
                query.Append("\"");
                if (i != columnNames.Length - 1)
                {
                    query.Append(", ");
                }
            }
            query.Append(" ");
            query.Append(fromClause);

            // Runs after the FROM clause so that any WHERE clause comes last in the statement.
            AddRestrictions(key, restrictions, query);

            FillTable(query.ToString(), dt);

            return dt;
        }

        /// <summary>
        /// Add restrictions to the select query
        /// </summary>
        /// <param name="key">The collection key</param>
        /// <param name="restrictions">The restrictions array</param>
        /// <param name="selectStmt">The select query so far</param>
        private void AddRestrictions(string key, string[] restrictions, StringBuilder selectStmt)
        {
            // Tracks whether the WHERE keyword has been written, so the first filter gets WHERE
            // and each later one gets AND.
            bool where = true;
            for (int i=0; restrictions != null && i<restrictions.Length; i++)
            {
                // Null or empty restriction values are skipped, so a caller can filter on a later
                // position alone. With Tables and {"DBA", null, "BASE"} the result is WHERE name =
                // 'DBA' AND table_type = 'BASE'.
                if (restrictions != null && restrictions[i] != null && restrictions[i].Length >= 1)
                {
                    if (where)
                    {
                        selectStmt.Append(" WHERE ");
                        where = false;
                    }
                    else
                    {
                        selectStmt.Append(" AND ");
                    }
                    // Position i maps to column i of the collection's array; CheckRestrictions has
                    // already made sure the two lengths are equal.
                    selectStmt.Append(s_RestrictionsTable[key][i]);
                    selectStmt.Append(" = ");
                    selectStmt.Append("'");
                    // The value is placed inside single quotes, with each embedded single quote
                    // doubled, so O'Brien becomes 'O''Brien'.
                    selectStmt.Append(restrictions[i].Replace("'", "''"));
                    selectStmt.Append("'");
                }
            }
        }

        /// <summary>
        /// Fills the specified datatable based on the provided selectStmt
        /// </summary>
        /// <param name="selectStmt">The select statement used to retrieve data</param>
        /// <param name="result">The datatable to be filled with schema information</param>
        /// <returns>The resulting datatable will be returned</returns>
        private DataTable FillTable(string selectStmt, DataTable result)
        {
            // Opens the connection when it is closed, reads every row of the statement into result
            // and closes the connection again only if it was opened here.
            CheckParent();
            Boolean closeAtExit = false;

            AsaConnection conn = (AsaConnection)_parent.Target;
            if (conn.State == ConnectionState.Closed)
            {
                closeAtExit = true;
                conn.Open();
            }

            AsaCommand c = new AsaCommand(selectStmt, conn);
            AsaDataReader reader = c.ExecuteReader();

            // One array sized to the result's column count is reused for every row; Rows.Add
            // copies its values, so rows added earlier are not overwritten.
            object[] values = new object[result.Columns.Count];
            while (reader.Read())
            {
                // Values are read by position, so the SELECT list and the result columns must be
                // in the same order.
                reader.GetValues(values);
                result.Rows.Add(values);
            }

            // The reader is closed before the connection is closed.
            reader.Close();

            if (closeAtExit)
            {
                conn.Close();
            }

            return result;
        }

        private void CheckParent()
        {
        }

        /// <summary>
        /// Ensures that restrictions are equal in number to the collection
        /// being queried for
        /// </summary>
        /// <param name="collection">The collection to retrieve</param>
        /// <param name="restrictions">The restrictions placed on retrieving the collection</param>
        private void CheckRestrictions(string collection, string[] restrictions)
        {
            // A null array skips the check, so a caller can ask for any collection without
            // restrictions.
            if (restrictions == null) // No restrictions, short circuit
            {
                return;
            }
            string[] restrictionsMap = s_RestrictionsTable[collection];
            // Collections mapped to null take no restrictions. For them only an empty array
            // passes; any non-empty array fails the count check.
            int restrictionMapLength = (restrictionsMap == null) ? 0 : restrictionsMap.Length;
            // The count must match exactly. For Tables, which has three restriction columns, an
            // array of two values throws even if the missing one would be null.
            if (restrictionMapLength != restrictions.Length) // Wrong number of restrictions
            {
                Exception e = new ArgumentException(AsaRes.GetString(14959, restrictionMapLength.ToString(), collection, restrictions.Length.ToString()), "restrictions");
                AsaTrace.Exception(e);
                throw e;
            }
        }

    }
}
