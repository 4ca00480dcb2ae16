/*
 * Answers GetSchema requests for an UltraLite connection by returning ADO.NET metadata tables. A
 * static constructor builds shared template tables once: the collection list, the restriction
 * descriptions, data source information, data types and reserved words. It also builds a map from
 * each collection name to the system-table columns that its restrictions filter on. Each instance
 * wraps one connection; GetSchema checks the restriction count against that map, opens the
 * connection if it is closed, dispatches on the collection name, and closes the connection only if
 * it opened it. Some collections come straight from the static tables, DataTypes and
 * DataSourceInformation are adjusted with live database properties, and the table, column, index
 * and foreign-key collections come from a SELECT over the system tables whose WHERE clause is
 * built from the restriction values.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace iAnywhere.Data.UltraLite
{
    using TextRes = UltraLite.ULRes;
    using NumRes = UltraLite.ULResID;

    /// <summary>
    ///  Names of the collections supported for GetSchema against the
    ///  Ultralite SQLA provider.
    /// </summary>
    public sealed class ULMetaDataCollectionNames
    {
        /// <summary>
        /// Positions of the restriction display names in c_RestrictionNames. The static constructor
        /// casts these members to int to index that array, so enum members and array entries must
        /// stay in the same order.
        /// </summary>
        private enum RestrictionsEnum
        {
            Owner = 0,
            Table,
            Column,
            IndexName,
            ContraintName,
            Parameter,
            SyncType,
            IndexType,
            TableType,
            UserName
        };

        private const string CaseSensitive = "CaseSensitive";
        private const string CharSet = "CharSet";
        private const string Collation = "Collation";
        private const string ConnCount = "ConnCount";
        private const string date_format = "date_format";
        private const string date_order = "date_order";
        private const string Encryption = "Encryption";
        private const string File = "File";
        private const string global_database_id = "global_database_id";
        private const string ml_remote_id = "ml_remote_id";
        private const string Name = "Name";
        private const string nearest_century = "nearest_century";
        private const string PageSize = "PageSize";
        private const string precision = "precision";
        private const string scale = "scale";
        private const string time_format = "time_format";
        private const string timestamp_format = "timestamp_format";

        /// <summary>
        /// Display names written into the RestrictionName column of the Restrictions collection,
        /// indexed through RestrictionsEnum. The SQL column that each restriction filters on comes
        /// from s_RestrictionsTable, not from here.
        /// </summary>
        static string[] c_RestrictionNames = new string[] {
                "Owner",
                "Table",
                "Column",
                "IndexName",
                "ContraintName",
                "Parameter",
                "SyncType",
                "IndexType",
                "TableType",
                "UserName"
            };

        /// <summary>
        /// Character classes that the static constructor combines into s_IdentifierRegex. An
        /// identifier starts with a letter, underscore, @, # or $ and continues with those
        /// characters or digits.
        /// </summary>
        static string s_AlphabeticChars = "[_@#$A-Za-z]";
        static string s_DigitChars = "[0-9]";
        /// <summary>
        /// Set once in the static constructor. Both parameter patterns get this same identifier
        /// regex.
        /// </summary>
        static string s_IdentifierRegex;
        static string s_ParameterMarkerPattern;
        static string s_ParameterNamePattern;

        /// <summary>
        /// One row per SQL type, in the column order of s_Types: name, provider type, size, create
        /// format, create parameters, .NET type, then the boolean and scale flags, then literal
        /// prefix and suffix. Rows with no literal delimiters end two values early.
        /// </summary>
        static object[][] s_BuiltInTypes;
        
        // Maps each collection name to the columns that its restrictions filter on.
        static System.Collections.Generic.Dictionary<string, string[]> s_RestrictionsTable;
        /// <summary>
        /// Shared templates built once by the static constructor. MetaDataCollections, Restrictions
        /// and ReservedWords are returned as these very instances, while DataTypes and
        /// DataSourceInformation are copied before they are changed.
        /// </summary>
        static System.Data.DataTable s_MetaDataCollections;
        static System.Data.DataTable s_DataSourceInformation;
        static System.Data.DataTable s_Types;
        static System.Data.DataTable s_Restrictions;
        static System.Data.DataTable s_ReservedWords;

        /// <summary>
        /// Database property names that become extra DataSourceInformation columns.
        /// GetDataSourceInformation asks the connection for each one under the same name, so every
        /// entry must be a valid column name and a property the connection can report.
        /// </summary>
        static string[] DataSourceInfoColumnNames = new string[]{
                                                                    CaseSensitive,
        CharSet,
        Collation,
        ConnCount,
        date_format,
        date_order,
        Encryption,
        File,
        global_database_id,
        ml_remote_id,
        Name,
        nearest_century,
        PageSize,
        precision,
        scale,
        time_format,
        timestamp_format
                                                                };

        /// <summary>
        /// Connection used for catalog queries and property lookups. GetSchema may open and close
        /// it around a single request.
        /// </summary>
        private ULConnection _conn;
        /// <summary>
        /// This instance's own copy of s_DataSourceInformation. Its single row is overwritten with
        /// property values on each GetDataSourceInformation call.
        /// </summary>
        private DataTable _dataSourceInfo;

        /// <summary>
        /// Column indexes into s_Types that follow the order in which the static constructor adds
        /// columns: 5 is DataType and 8 is IsCaseSensitive. If those columns are reordered,
        /// GetTypes tests and sets the wrong cells.
        /// </summary>
        private const int c_Types_typeColumn = 5;
        private const int c_Types_caseSensitiveColumn = 8;

        // These are used internally within this class so that they
        // can be queried without needing to access our string resources.
        private const string c_ColumnKey = "Columns";
        /// <summary>
        /// Each key is the switch label in GetSchema, the key in s_RestrictionsTable and the
        /// collection name stored in the static tables. A caller's collection string is compared
        /// with them exactly and case-sensitively.
        /// </summary>
        private const string c_DataSourceInfoKey = "DataSourceInformation";
        private const string c_DataTypesKey = "DataTypes";
        private const string c_ForeignKeysKey = "ForeignKeys";
        private const string c_IndexColumnsKey = "IndexColumns";
        private const string c_IndexesKey = "Indexes";
        private const string c_MetaDataCollectionsKey = "MetaDataCollections";
        private const string c_PublicationsKey = "Publications";
        private const string c_ReservedWordsKey = "ReservedWords";
        private const string c_RestrictionsKey = "Restrictions";
        private const string c_TablesKey = "Tables";
        
        // These are the names for the columns for the type and restrictions
        // collections.
        private const string c_TypeColumnName = "type";
        private const string c_RestrictionsColumnName = "restriction";
        /// <summary>
        /// Name of the only column in the ReservedWords table.
        /// </summary>
        private const string c_ReservedColumnName = "reserved_word";

        /// <summary>
        /// Regex for CompositeIdentifierSeparatorPattern. The dot is escaped, so "owner.table"
        /// splits at the literal dot instead of at any character.
        /// </summary>
        private const string c_CompositeIdentifierChar = @"\.";
        /// <summary>
        /// Filled with s_AlphabeticChars and s_DigitChars, this gives
        /// ^[_@#$A-Za-z]([_@#$A-Za-z]|[0-9])*$. It accepts "t1" or "_x" and rejects "1t" or "a-b".
        /// </summary>
        private const string c_IdentifierRegexFormat = "^{0}({0}|{1})*$";

        /// <summary>
        /// Body of a quoted identifier, one or more of three things: a character other than double
        /// quote, apostrophe, backslash or a control character 0x00 to 0x1F; a doubled apostrophe;
        /// or a backslash not followed by another backslash.
        /// </summary>
        private const string c_QuotedIdentifierNoQuotes = @"([^\""\x00-\x1F\'\\]|\'\'|\\(?!\\))+";
        /// <summary>
        /// ParameterMarkerFormat with no prefix, so the parameter name is inserted exactly as
        /// given.
        /// </summary>
        private const string c_ParameterMarker = "{0}";
        /// <summary>
        /// Maximum parameter name length reported through DataSourceInformation.
        /// </summary>
        private const int c_ParameterNameMaxLength = 128;
        /// <summary>
        /// Semicolon reported as StatementSeparatorPattern.
        /// </summary>
        private const string c_StatementSeparator = ";";

        /// <summary>
        /// Whole-string literal patterns that escape a quote by doubling it; for example 'it''s'
        /// matches the single-quote pattern. DataSourceInformation is given the single-quote
        /// pattern.
        /// </summary>
        private const string c_StringLiteralPatternSingleQuote = "^\\'([^\\']|\\'\\')*\\'$";
        private const string c_StringLiteralPatternDoubleQuote = "^\\\"([^\\\"]|\\\"\\\")*\\\"$";

        private const int MaxNumberPublications = 32;

        /// <summary>
        /// Builds all shared tables once per process. s_RestrictionsTable must be filled before the
        /// AddRestrictionTableRow calls, which read it for the RestrictionDefault values. The
        /// identifier regex must be formatted before the DataSourceInformation row that holds
        /// compiled Regex objects built from it.
        /// </summary>
        static ULMetaDataCollectionNames()
        {
            // Accepts the identifier body wrapped either in square brackets or in double quotes.
            // For example, [order] and "my col" match, while "a"b" does not, because the body may
            // not contain a double quote.
            string quotedIdentifierPattern =
                "^\\[" + c_QuotedIdentifierNoQuotes + "\\]$" +
                "|" + "^\\\"" + c_QuotedIdentifierNoQuotes + "\\\"$";

            s_BuiltInTypes = new object[][]{
                                               new object[]{"CHAR", 1, null, null, "length", typeof(string), false, 
                                                               false, false, false,
                                                               false, false, true, true, 
                                                               true, false, null, 
                                                               null, false, false,
                                                               "'", "'"},
                                               new object[]{"VARCHAR", 12, null, null, "length", typeof(string), false, 
                                                               false, false, false,
                                                               false, false, true, true, 
                                                               true, false, null, 
                                                               null, false, false,
                                                               "'", "'"},
                                               new object[]{"LONG VARCHAR", -1, null, null, null, typeof(string), false, 
                                                               false, false, false,
                                                               false, false, true, true, 
                                                               true, false, null, 
                                                               null, false, false,
                                                               "'", "'"},
                                               new object[]{"BIGINT", -5, null, null, null, typeof(long), true, 
                                                               false, false, true,
                                                               true, false, true, true, 
                                                               true, false, null, 
                                                               null, false, false},
                                               new object[]{"DECIMAL", 2, null, null, "precision, scale", typeof(decimal), true, 
                                                               false, false, true,
                                                               true, false, true, true, 
                                                               true, false, 127, 
                                                               0, false, false},
                                               new object[]{"DOUBLE", 8, null, null, null, typeof(double), false, 
                                                               false, false, true,
                                                               false, false, true, true, 
                                                               true, false, null, 
                                                               null, false, false},
                                               new object[]{"FLOAT", 7, null, null, null, typeof(float), false, 
                                                               false, false, true,
                                                               false, false, true, true, 
                                                               true, false, null, 
                                                               null, false, false},
                                               new object[]{"INT", 4, null, null, null, typeof(int), true, 
                                                               false, false, true,
                                                               true, false, true, true, 
                                                               true, false, null, 
                                                               null, false, false},
                                               new object[]{"NUMERIC", 2, null, null, "precision, scale", typeof(decimal), true, 
                                                               false, false, true,
                                                               true, false, true, true, 
                                                               true, false, 127, 
                                                               0, false, false},
                                               new object[]{"REAL", 7, null, null, null, typeof(float), false, 
                                                               false, false, true,
                                                               false, false, true, true, 
                                                               true, false, null, 
                                                               null, false, false},
                                               new object[]{"SMALLINT", 5, null, null, null, typeof(short), true, 
                                                               false, false, true,
                                                               true, false, true, true, 
                                                               true, false, null, 
                                                               null, false, false},
                                               new object[]{"TINYINT", -6, null, null, null, typeof(byte), true, 
                                                               false, false, true,
                                                               true, false, true, true, 
                                                               true, false, null, 
                                                               null, false, false},
                                               new object[]{"BIT", -7, null, null, null, typeof(bool), false, 
                                                               false, false, true,
                                                               false, false, true, true, 
                                                               true, false, null, 
                                                               null, false, false},
                                               new object[]{"DATE", 9, null, null, null, typeof(DateTime), false, 
                                                               false, false, true,
                                                               false, false, true, true, 
                                                               true, false, null, 
                                                               null, false, false,
                                                               "'", "'"},
                                               new object[]{"DATETIME", 11, null, null, null, typeof(DateTime), false, 
                                                               false, false, true,
                                                               false, false, true, true, 
                                                               true, false, null, 
                                                               null, false, false,
                                                               "'", "'"},
                                               new object[]{"TIME", 10, null, null, null, typeof(DateTime), false, 
                                                               false, false, true,
                                                               false, false, true, true, 
                                                               true, false, null, 
                                                               null, false, false,
                                                               "'", "'"},
                                               new object[]{"TIMESTAMP", 11, null, null, null, typeof(DateTime), false, 
                                                               false, false, true,
                                                               false, false, true, true, 
                                                               true, false, null, 
                                                               null, false, false,
                                                               "'", "'"},
                                               new object[]{"BINARY", -2, null, null, "length", typeof(byte[]), false, 
                                                               false, false, false,
                                                               false, false, true, true, 
                                                               true, false, null, 
                                                               null, false, false},
                                               new object[]{"LONG BINARY", -4, null, null, null, typeof(byte[]), false, 
                                                               false, false, false,
                                                               false, false, true, true, 
                                                               true, false, null, 
                                                               null, false, false},
                                               new object[]{"UNIQUEIDENTIFIER", -2, null, null, null, typeof(byte[]), false, 
                                                               false, false, true,
                                                               false, false, true, true, 
                                                               true, false, null, 
                                                               null, false, false},
                                               new object[]{"VARBINARY", -2, null, null, "length", typeof(byte[]), false, 
                                                               false, false, false,
                                                               false, false, true, true, 
                                                               true, false, null, 
                                                               null, false, false}
                                           };

            // Each collection maps to the SQL column for each restriction position.
            // AddRestrictions turns restriction i into a condition on element i. CheckRestrictions
            // requires a caller's array to have exactly this many entries.
            s_RestrictionsTable = new System.Collections.Generic.Dictionary<string,string[]>();
            s_RestrictionsTable[c_ColumnKey] = new string[2]{
                                                   "table_name",
                                                   "column_name",
                                               };
            // A null entry means the collection takes no restrictions. CheckRestrictions counts it
            // as zero, so only a null or empty restriction array passes.
            s_RestrictionsTable[c_DataSourceInfoKey] = null;
            s_RestrictionsTable[c_DataTypesKey] = null;
            s_RestrictionsTable[c_ForeignKeysKey] = new string[2] {
                                                       "table_name",
                                                       "column_name",
                                                   };
            s_RestrictionsTable[c_IndexColumnsKey] = new string[4]{
                                                        "table_name",
                                                        "index_name",
                                                        c_TypeColumnName,
                                                        "column_name",
                                                    };
            s_RestrictionsTable[c_IndexesKey] = new string[3]{
                                                   "table_name",
                                                   "index_name",
                                                   c_TypeColumnName,
                                               };
            s_RestrictionsTable[c_MetaDataCollectionsKey] = null;
            s_RestrictionsTable[c_PublicationsKey] = null;
            s_RestrictionsTable[c_ReservedWordsKey] = null;
            s_RestrictionsTable[c_RestrictionsKey] = null;
            // Tables restrictions filter on name, type and sync type, in that order. For example,
            // {"emp", null, null} restricts on table_name alone.
            s_RestrictionsTable[c_TablesKey] = new string[3]{
                                                   "table_name",
                                                   "table_type",
                                                   "sync_type",
                                               };

            // Restrictions collection: one row per restriction position of each collection that
            // accepts restrictions.
            s_Restrictions = new System.Data.DataTable("Restrictions");
            s_Restrictions.Columns.Add(System.Data.Common.DbMetaDataColumnNames.CollectionName);
            s_Restrictions.Columns.Add("RestrictionName");
            s_Restrictions.Columns.Add("RestrictionDefault");
            s_Restrictions.Columns.Add("RestrictionNumber");
            // Display names are passed in the same order as the collection's s_RestrictionsTable
            // array, because AddRestrictionTableRow pairs them by position with the SQL columns.
            AddRestrictionTableRow(c_ColumnKey, s_Restrictions.Rows, c_RestrictionNames[(int)RestrictionsEnum.Table], c_RestrictionNames[(int)RestrictionsEnum.Column]);
            AddRestrictionTableRow(c_ForeignKeysKey, s_Restrictions.Rows, c_RestrictionNames[(int)RestrictionsEnum.Table], c_RestrictionNames[(int)RestrictionsEnum.Column]);
            AddRestrictionTableRow(c_IndexColumnsKey, s_Restrictions.Rows, c_RestrictionNames[(int)RestrictionsEnum.Table], c_RestrictionNames[(int)RestrictionsEnum.IndexName], c_RestrictionNames[(int)RestrictionsEnum.IndexType], c_RestrictionNames[(int)RestrictionsEnum.Column]);
            // For example, Indexes gets the rows (Indexes, IndexName, index_name, 2) and (Indexes,
            // IndexType, type, 3) after its Table row.
            AddRestrictionTableRow(c_IndexesKey, s_Restrictions.Rows, c_RestrictionNames[(int)RestrictionsEnum.Table], c_RestrictionNames[(int)RestrictionsEnum.IndexName], c_RestrictionNames[(int)RestrictionsEnum.IndexType]);
            AddRestrictionTableRow(c_TablesKey, s_Restrictions.Rows, c_RestrictionNames[(int)RestrictionsEnum.Table], c_RestrictionNames[(int)RestrictionsEnum.TableType], c_RestrictionNames[(int)RestrictionsEnum.SyncType]);

            // NumberOfRestrictions for each row must equal the length of that collection's
            // s_RestrictionsTable array (IndexColumns has 4, Tables has 3), since
            // CheckRestrictions enforces those lengths.
            s_MetaDataCollections = new System.Data.DataTable(c_MetaDataCollectionsKey);
            s_MetaDataCollections.Columns.Add(System.Data.Common.DbMetaDataColumnNames.CollectionName);
            s_MetaDataCollections.Columns.Add(System.Data.Common.DbMetaDataColumnNames.NumberOfRestrictions);
            s_MetaDataCollections.Columns.Add(System.Data.Common.DbMetaDataColumnNames.NumberOfIdentifierParts);
            s_MetaDataCollections.Rows.Add(new object[] { c_ColumnKey, 2, 2 });
            s_MetaDataCollections.Rows.Add(new object[] { c_DataSourceInfoKey, 0, 0 });
            s_MetaDataCollections.Rows.Add(new object[] { c_DataTypesKey, 0, 0 });
            s_MetaDataCollections.Rows.Add(new object[] { c_ForeignKeysKey, 2, 2 });
            s_MetaDataCollections.Rows.Add(new object[] { c_IndexColumnsKey, 4, 3 });
            s_MetaDataCollections.Rows.Add(new object[] { c_IndexesKey, 3, 2 });
            s_MetaDataCollections.Rows.Add(new object[] { c_MetaDataCollectionsKey, 0, 0 });
            s_MetaDataCollections.Rows.Add(new object[] { c_PublicationsKey, 0, 0 });
            s_MetaDataCollections.Rows.Add(new object[] { c_ReservedWordsKey, 0, 0 });
            s_MetaDataCollections.Rows.Add(new object[] { c_RestrictionsKey, 0, 0 });
            s_MetaDataCollections.Rows.Add(new object[] { c_TablesKey, 3, 1 });

            // The table gets 17 standard DbMetaDataColumnNames columns first, in the order the row
            // values below are listed.
            s_DataSourceInformation = new System.Data.DataTable(c_DataSourceInfoKey);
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

            // The property columns are appended after the standard ones. The template row fills
            // only the standard 17 columns, so these stay empty until GetDataSourceInformation
            // writes them.
            foreach (string name in DataSourceInfoColumnNames)
            {
                s_DataSourceInformation.Columns.Add(name);
            }

            s_IdentifierRegex = string.Format(c_IdentifierRegexFormat, s_AlphabeticChars, s_DigitChars);

            // Parameter names and markers follow the same rule as identifiers, so "p1" is accepted
            // and "1p" is not.
            s_ParameterNamePattern = s_IdentifierRegex;
            s_ParameterMarkerPattern = s_IdentifierRegex;


            // FILL TABLE DATA SOURCE INFORMATION
            s_DataSourceInformation.Rows.Add(new object[]{c_CompositeIdentifierChar,                            // 0
                                                            "UltraLite",   // 1
                                                            null,                                            // 2
                                                            null,                                            // 3
                                                            GroupByBehavior.MustContainAll,                  // 4
                                                            new Regex(s_IdentifierRegex),                    // 5
                IdentifierCase.Insensitive,// 6:   always case insensitive
false, // 7
c_ParameterMarker,                               // 8
new Regex(s_ParameterMarkerPattern),             // 9
c_ParameterNameMaxLength,                        // 10
new Regex(s_ParameterNamePattern),               // 11
new Regex(quotedIdentifierPattern),              // 12
IdentifierCase.Insensitive,// 13
c_StatementSeparator,                            // 14
                            new Regex(c_StringLiteralPatternSingleQuote),    // 15
                            SupportedJoinOperators.Inner |                   // 16
                            SupportedJoinOperators.LeftOuter
                                                        }
            );

            // Create the data type table
            s_Types = new DataTable("DataTypes");
            // Columns in the same order as the values in each s_BuiltInTypes row. The typed
            // columns (int, Type, bool) hold those values as typed data, which GetTypes relies on
            // when it casts DataType to Type.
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
        
            // Each type array becomes one row. For example, CHAR supplies "'" as both literal
            // prefix and suffix, while BIGINT's shorter array leaves those two cells empty.
            for (int i = 0; i < s_BuiltInTypes.Length; i++)
                s_Types.Rows.Add(s_BuiltInTypes[i]);

            s_ReservedWords = new System.Data.DataTable(c_ReservedWordsKey);
            s_ReservedWords.Columns.Add(c_ReservedColumnName);

            // One row per entry in ReservedWordsList.s_ReservedWords, in the same order.
            for (int i = 0; i < ReservedWordsList.s_ReservedWords.Length; i++)
            {
                s_ReservedWords.Rows.Add(new object[] { ReservedWordsList.s_ReservedWords[i] });
            }
        }


        /// <summary>
        /// A collection of the available table columns in a data source.
        /// </summary>
        public static string Columns { get { return c_ColumnKey; } }
        /// <summary>
        /// A collection of the source information and capabilities in a data source.
        /// </summary>
        public static string DataSourceInformation { get { return c_DataSourceInfoKey; } }
        /// <summary>
        /// A collection of the data types supported by a data source.
        /// </summary>
        public static string DataTypes { get { return c_DataTypesKey; } }
        /// <summary>
        /// A collection of the available foreign keys.
        /// </summary>
        public static string ForeignKeys { get { return c_ForeignKeysKey; } }
        /// <summary>
        /// A collection of the columns that are used by an index.
        /// </summary>
        public static string IndexColumns { get { return c_IndexColumnsKey; } }
        /// <summary>
        /// A collection of the available indexes.
        /// </summary>
        public static string Indexes { get { return c_IndexesKey; } }
        /// <summary>
        /// A collection of all the metadata collections supported by a data source.
        /// </summary>
        public static string MetaDataCollections { get { return c_MetaDataCollectionsKey; } }
        /// <summary>
        /// A collection of all the publications defined in the connected data store.
        /// </summary>
        public static string Publications { get { return c_PublicationsKey; } }
        /// <summary>
        /// A collection of reserved words.
        /// </summary>
        public static string ReservedWords { get { return c_ReservedWordsKey; } }
        /// <summary>
        /// A collection of the restrictions supported for each supported schema (or collection).
        /// </summary>
        public static string Restrictions { get { return c_RestrictionsKey; } }
        /// <summary>
        /// A collection of the available tables in a data source.
        /// </summary>
        public static string Tables { get { return c_TablesKey; } }

        /// <summary>
        /// Copies the data source template so that property values written for this connection do
        /// not change the shared static table or other instances.
        /// </summary>
        internal ULMetaDataCollectionNames(ULConnection conn)
        {
            _conn = conn;
            _dataSourceInfo = s_DataSourceInformation.Copy();
        }

        /// <summary>
        /// Returns the named collection, optionally filtered. Argument errors are raised before the
        /// connection is touched, and the connection is left in the state it was in on entry.
        /// </summary>
        internal DataTable GetSchema(string collection, string[] restrictions)
        {
            DataTable rtn = null;

            // A null collection is rejected here, before CheckRestrictions looks it up in the
            // restriction map.
            if (null == collection)
            {
                throw new ArgumentNullException("collection");
            }

            // The restriction count is checked before any connection work, so a wrong count fails
            // without opening the connection.
            CheckRestrictions(collection, restrictions);

            // True when the connection is closed on entry, which means this call opens it and must
            // close it again.
            bool thisConOpen = _conn.State == System.Data.ConnectionState.Closed;

            if (thisConOpen)
            {
                _conn.Open();
            }

            try
            {
                // C# string switch matches exactly and case-sensitively, so "tables" falls to the
                // default case and raises an ArgumentException built from the resource text.
                switch (collection)
                {
                    case c_ColumnKey: rtn = GetColumns(restrictions); break;
                    case c_DataSourceInfoKey: rtn = GetDataSourceInformation(); break;
                    case c_DataTypesKey: rtn = GetTypes(); break;
                    case c_ForeignKeysKey: rtn = GetForeignKeys(restrictions); break;
                    case c_IndexColumnsKey: rtn = GetIndexColumns(restrictions); break;
                    case c_IndexesKey: rtn = GetIndexes(restrictions); break;
                    case c_MetaDataCollectionsKey: rtn = GetMetaDataCollections(); break;
                    case c_PublicationsKey: rtn = GetPublications(); break;
                    case c_ReservedWordsKey: rtn = GetReservedWords(); break;
                    case c_RestrictionsKey: rtn = GetRestrictionsTable(); break;
                    case c_TablesKey: rtn = GetTables(restrictions); break;
                    default:
                        throw new ArgumentException(TextRes.GetString(NumRes.IDS_AMP_INVALID_COLLECTION, collection), "collection");
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Closes only a connection this call opened, and does so even when a collection
                // method throws. A connection that was already open stays open.
                if (thisConOpen)
                {
                    _conn.Close();
                }
            }

            return rtn;
        }

        /// <summary>
        /// Adds one Restrictions row per display name: the collection key, the name, the SQL column
        /// at the same position in s_RestrictionsTable as RestrictionDefault, and the 1-based
        /// position. The values array is reused, because DataRowCollection.Add copies the values
        /// into a new row each time.
        /// </summary>
        private static void AddRestrictionTableRow(string key, DataRowCollection rows, params string[] restrictionNames)
        {
            string[] temp = s_RestrictionsTable[key];
            object[] values = new object[4];
            for (int c = 0; c < restrictionNames.Length; c++)
            {
                values[0] = key;
                values[1] = restrictionNames[c];
                values[2] = temp[c];
                values[3] = c + 1;
                rows.Add(values);
            }
        }

        /// <summary>
        /// Returns the shared static table itself, so every caller and connection gets the same
        /// instance.
        /// </summary>
        private DataTable GetMetaDataCollections()
        {
            CheckParent();

            return s_MetaDataCollections;
        }

        /// <summary>
        /// Fills every property column of the instance's single row with the connection's current
        /// value. The same table object is returned on every call, each time with refreshed values.
        /// </summary>
        private DataTable GetDataSourceInformation()
        {
            DataRow _row = _dataSourceInfo.Rows[0];

            foreach (string column in DataSourceInfoColumnNames)
            {
                _row[column] = _conn.GetDatabaseProperty(column);
            }

            return _dataSourceInfo;
        }

        /// <summary>
        /// Works on a copy so the shared template stays unchanged. When the database property
        /// CaseSensitive is exactly "ON", every type whose .NET type is string (CHAR, VARCHAR and
        /// LONG VARCHAR) is marked case sensitive. Any other value leaves the flag false.
        /// </summary>
        private DataTable GetTypes()
        {
            DataTable rtn = s_Types.Copy();
            string caseSensitive = _conn.GetDatabaseProperty(CaseSensitive);
            if (caseSensitive == "ON")
            {
                foreach (DataRow row in rtn.Rows)
                {
                    if (((Type)row[c_Types_typeColumn]) == typeof(string))
                    {
                        row[c_Types_caseSensitiveColumn] = true;
                    }
                }
            }

            return rtn;
        }

        /// <summary>
        /// Returns the shared ReservedWords table itself, filled once by the static constructor.
        /// </summary>
        private DataTable GetReservedWords()
        {
            CheckParent();

            return s_ReservedWords;
        }

        /// <summary>
        /// Returns the shared Restrictions table itself, built once by the static constructor.
        /// </summary>
        private DataTable GetRestrictionsTable()
        {
            CheckParent();

            return s_Restrictions;
        }

        /// <summary>
        /// Builds a new one-column table on each call. Publications are numbered from 1 through
        /// PublicationCount inclusive, so a count of 0 yields an empty table.
        /// </summary>
        private DataTable GetPublications()
        {
            int publCount = _conn.Schema.PublicationCount;
            string publName;
            DataTable rtn = new DataTable(c_PublicationsKey);
            rtn.Columns.Add("publication_name");

            for (int i = 1; i <= publCount; i++)
            {
                publName = _conn.Schema.GetPublicationName(i);
                rtn.Rows.Add(new object[] { publName });
            }

            return rtn;
        }

        /// <summary>
        /// Selects "table_name", "column_name", "default" and "nulls" from SYSTABLE joined to
        /// SYSCOLUMN. The two restriction positions filter on table_name and column_name.
        /// </summary>
        private DataTable GetColumns(string[] restrictions)
        {
            return GetSchemaData(c_ColumnKey, restrictions, "FROM SYSTABLE JOIN SYSCOLUMN ON SYSCOLUMN.table_id = SYSTABLE.object_id",
                "table_name", "column_name", "default", "nulls");
        }

        /// <summary>
        /// Keeps only indexes whose type is 'foreign', then reaches each key column through
        /// SYSIXCOL to SYSCOLUMN. This gives one row per foreign-key column, with its index name
        /// and order. Restrictions filter on table_name and column_name.
        /// </summary>
        private DataTable GetForeignKeys(string[] restrictions)
        {
            return GetSchemaData(c_ForeignKeysKey, restrictions, 
                "FROM SYSTABLE " +
                   "JOIN SYSINDEX ON SYSINDEX.table_id = SYSTABLE.object_id AND SYSINDEX.type = 'foreign' " +
                   "JOIN SYSIXCOL ON SYSIXCOL.table_id = SYSINDEX.table_id AND SYSINDEX.object_id = SYSIXCOL.index_id " +
                   "JOIN SYSCOLUMN ON SYSIXCOL.table_id = SYSCOLUMN.table_id AND SYSCOLUMN.object_id = SYSIXCOL.column_id "  + 
                   "",
                "table_name", "index_name", "column_name", "order");
        }

        /// <summary>
        /// Uses the same joins as GetForeignKeys without the type filter, so every index type is
        /// listed. The third restriction filters on the type column instead.
        /// </summary>
        private DataTable GetIndexColumns(string[] restrictions)
        {
            return GetSchemaData(c_IndexColumnsKey, restrictions,
                "FROM SYSTABLE " +
                    "JOIN SYSINDEX ON SYSINDEX.table_id = SYSTABLE.object_id " +
                    "JOIN SYSIXCOL ON SYSIXCOL.table_id = SYSINDEX.table_id AND SYSINDEX.object_id = SYSIXCOL.index_id " +
                    "JOIN SYSCOLUMN ON SYSIXCOL.table_id = SYSCOLUMN.table_id AND SYSCOLUMN.object_id = SYSIXCOL.column_id " +
                    "",
                "table_name", "index_name", c_TypeColumnName, "column_name", "order");
        }

        /// <summary>
        /// Returns one row per index with its table name and type. The joins are the same as in
        /// GetIndexColumns, but without the column tables.
        /// </summary>
        private DataTable GetIndexes(string[] restrictions)
        {
            return GetSchemaData(c_IndexesKey, restrictions,
                "FROM SYSTABLE " +
                    "JOIN SYSINDEX ON SYSINDEX.table_id = SYSTABLE.object_id",
                "table_name", "index_name", c_TypeColumnName);
        }

        /// <summary>
        /// Also returns object_id as the first column, though the restrictions only cover
        /// table_name, table_type and sync_type.
        /// </summary>
        private DataTable GetTables(string[] restrictions)
        {
            return GetSchemaData(c_TablesKey, restrictions, "FROM SYSTABLE",
                "object_id", "table_name", "table_type", "sync_type");
        }

        /// <summary>
        /// Builds the result table and the SELECT from the same columnNames list, so both have the
        /// same column count and order. For example, Tables with {"emp", null, null} runs: SELECT
        /// "object_id", "table_name", "table_type", "sync_type" FROM SYSTABLE WHERE table_name =
        /// 'emp'.
        /// </summary>
        private DataTable GetSchemaData(string key, string[] restrictions, string fromClause, params string[] columnNames)
        {
            DataTable rtn = new DataTable(key);
            int i;
            for (i = 0; i < columnNames.Length; i++)
                rtn.Columns.Add(columnNames[i]);

            StringBuilder _selectStmt = new StringBuilder();
            _selectStmt.Append("SELECT ");
            for (int c = 0; c < columnNames.Length; c++)
            {
                // Each selected name is double-quoted so that words such as default and order are
                // read as column identifiers.
                _selectStmt.Append("\"");
                _selectStmt.Append(columnNames[c]);
                _selectStmt.Append("\"");
                // A separator is added after every name except the last.
                if (c != columnNames.Length - 1)
                    _selectStmt.Append(", ");
            }
            _selectStmt.Append(" ");
            _selectStmt.Append(fromClause);

            // Must come after the FROM clause, because it appends the WHERE clause to the end of
            // the statement.
            AddRestrictions(key, restrictions, _selectStmt);

            FillTable(_selectStmt.ToString(), rtn);

            return rtn;
        }

        /// <summary>
        /// Appends one equality condition per non-empty restriction, joined with AND. A null array
        /// adds nothing.
        /// </summary>
        private void AddRestrictions(string key, string[] restrictions, StringBuilder selectStmt)
        {
            if (restrictions == null)
            {
                return;
            }

            bool firstRestrictAdded = true;
            for (int i = 0; i < restrictions.Length; i++)
            {
                // Null or empty values are skipped, but i still advances, so later values keep
                // their own column. For example, Tables with {null, "LOCAL", null} yields WHERE
                // table_type = 'LOCAL'.
                if (restrictions[i] == null || restrictions[i].Length < 1)
                    continue;

                if (firstRestrictAdded)
                {
                    selectStmt.Append(" WHERE ");
                    firstRestrictAdded = false;
                }
                else
                {
                    selectStmt.Append(" AND ");
                }

                // Indexing by i relies on CheckRestrictions having matched the array length to
                // this collection's column list.
                selectStmt.Append(s_RestrictionsTable[key][i]);
                selectStmt.Append(" = ");
                selectStmt.Append("'");
                // Apostrophes in the value are doubled inside the quoted literal, so o'k becomes
                // 'o''k'.
                selectStmt.Append(restrictions[i].Replace("'", "''"));
                selectStmt.Append("'");
            }
        }

        /// <summary>
        /// Copies every row of the query result into result. The values array is sized to the
        /// result's columns, which match the selected columns in count and order, so GetValues
        /// fills it position by position. The array is reused because Rows.Add copies the values
        /// into a new row.
        /// </summary>
        private DataTable FillTable(string selectStmt, DataTable result)
        {
            ULCommand cmd = new ULCommand(selectStmt, _conn);
            ULDataReader reader = cmd.ExecuteReader();
            object[] values = new object[result.Columns.Count];
            while (reader.Read())
            {
                reader.GetValues(values);
                result.Rows.Add(values);
            }
            // The reader is closed once all rows have been read.
            reader.Close();

            return result;
        }

        private void CheckParent()
        {
        }

        /// <summary>
        /// A null restrictions array is always accepted. Otherwise its length must equal the number
        /// of mapped columns, with 0 for collections mapped to null. For example, Tables with two
        /// values throws an ArgumentException that reports 3 expected and 2 given.
        /// </summary>
        private void CheckRestrictions(string collection, string[] restrictions)
        {
            if (restrictions == null)
            {
                return;
            }

            // The Dictionary indexer throws KeyNotFoundException for a collection name that is not
            // a key in s_RestrictionsTable.
            string[] metadatacollectionsrestrictions = s_RestrictionsTable[collection];
            int howmanyrestrictions = (metadatacollectionsrestrictions == null) ? 0 : metadatacollectionsrestrictions.Length;

            if (howmanyrestrictions != restrictions.Length)
            {
                throw new ArgumentException(TextRes.GetString(NumRes.IDS_AMP_INVALID_RESTRICTIONS, howmanyrestrictions.ToString(CultureInfo.CurrentCulture), collection, restrictions.Length.ToString(CultureInfo.CurrentCulture)), "restrictions");
            }
        }
    }
}
