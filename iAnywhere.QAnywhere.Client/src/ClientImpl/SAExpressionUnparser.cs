/*
 * Turns the identifier, literal and dotted-reference nodes of a parsed selector expression into
 * SQL Anywhere SQL text, overriding ExpressionUnparser's Unparseb hooks and appending to the
 * inherited _buf. Built-in ias_ names become column names, date expressions or integer constants.
 * Any other identifier becomes a call into the ml_qa_user_group functions, which reads the
 * message's own properties, the store properties, or both. Every property name emitted this way is
 * also recorded once in the inherited propRefs collection. The generated text names columns such
 * as Address and Status and a row alias mv, so it only works inside a query that supplies them.
 */
using System;
using System.Text;

namespace iAnywhere.QAnywhere.ClientImpl
{
    /// <summary>
    /// SQL Anywhere-specific subclass of ExpressionUnparser.  This class translates pre-defined
    /// QAnywhere properties (e.g. sender and originator) into their SQL database equivalents.
    /// </summary>
    /// <see cref="ExpressionUnparser"/>
    internal class SAExpressionUnparser : ExpressionUnparser
    {
        public SAExpressionUnparser() : base()
        {
        }

        /// <summary>
        /// Built-in ias_ names are tested first, with exact case-sensitive string equality. An
        /// identifier spelled like one of them therefore gets the built-in translation whatever its
        /// Kind, and only names matching none of them fall through to the property lookups at the
        /// end.
        /// </summary>
        protected override void Unparseb(IdentifierNode node)
        {
            if (node.Value.Equals("ias_address")) 
            {
                // SQL substring positions start at 1, so starting at 2 drops the first character
                // of Address, the same single leading character that Utility.FromCanonicalAddress
                // strips.
                _buf.Append("substring( Address, 2)");
            } 
            else if (node.Value.Equals("ias_originator"))
            {
                _buf.Append("Originator");
            } 
            else if (node.Value.Equals("ias_status"))
            {
                _buf.Append("Status");
            }
            else if (node.Value.Equals("ias_uploaded"))
            {
                // ias_uploaded and ias_transmissionstatus are two names for the same SyncStatus
                // column.
                _buf.Append("SyncStatus");
            }
            else if (node.Value.Equals("ias_transmissionstatus"))
            {
                _buf.Append("SyncStatus");
            }
            else if (node.Value.Equals("ias_statustime"))
            {
                _buf.Append("StatusTime");
            }
            else if (node.Value.Equals("ias_expires"))
            {
                _buf.Append("Expires");
            }
            else if (node.Value.Equals("ias_priority"))
            {
                _buf.Append("Priority");
            }
            else if (node.Value.Equals("ias_kind"))
            {
                // The bitwise AND keeps only the low four bits of Kind; e.g. a stored 18 (binary
                // 10010) yields 2.
                _buf.Append("Kind & " + 15);
            } 
            else if (node.Value.Equals("ias_content"))
            {
                _buf.Append("Content");
            } 
            else if (node.Value.Equals("ias_contentsize"))
            {
                _buf.Append("ContentSize");
            } 
            else if (node.Value.Equals("ias_currenttime"))
            {
                // These are SQL Anywhere special values, evaluated by the database when the query
                // runs rather than by the client.
                _buf.Append("current time");
            } 
            else if (node.Value.Equals("ias_currentdate"))
            {
                _buf.Append("current date");
            } 
            else if (node.Value.Equals("ias_currenttimestamp"))
            {
                _buf.Append("current timestamp");
            } 
            else if (node.Value.Equals("ias_currentdayofweek"))
            {
                _buf.Append("dayname( current date )");
            }
            else if (node.Value.Equals("ias_currentdayofmonth"))
            {
                _buf.Append("datepart( day, current date )");
            }
            else if (node.Value.Equals("ias_currentmonth"))
            {
                _buf.Append("datepart( month, current date )");
            }
            else if (node.Value.Equals("ias_currentyear"))
            {
                _buf.Append("datepart( year, current date )");
            } 
            else if (node.Value.Equals("ias_pendingstate")) 
            {
                // State names become bare integer literals, so comparing ias_status with
                // ias_finalstate becomes a comparison of Status with 20; both spellings of the
                // cancelled state give 40.
                _buf.Append("1");
            }
            else if (node.Value.Equals("ias_receivingstate")) 
            {
                _buf.Append("10");
            }
            else if (node.Value.Equals("ias_finalstate")) 
            {
                _buf.Append("20");
            }
            else if (node.Value.Equals("ias_expiredstate")) 
            {
                _buf.Append("30");
            }
            else if (node.Value.Equals("ias_cancelledstate")) 
            {
                _buf.Append("40");
            }
            else if (node.Value.Equals("ias_canceledstate")) 
            {
                _buf.Append("40");
            }
            else if (node.Value.Equals("ias_unreceivablestate")) 
            {
                _buf.Append("50");
            }
            else if (node.Value.Equals("ias_receivedstate")) 
            {
                _buf.Append("60");
            }
			else if (node.Value.Equals("ias_untransmitted")) {
                // Transmission names likewise become the integer literals 0 to 3, and the two
                // do-not-transmit spellings both give 2.
                _buf.Append("0");
			}
			else if (node.Value.Equals("ias_transmitted")) {
                _buf.Append("1");
			}
			else if (node.Value.Equals("ias_do_not_transmit")) {
                _buf.Append("2");
			}
			else if (node.Value.Equals("ias_donottransmit")) {
                _buf.Append("2");
			}
			else if (node.Value.Equals("ias_transmiting")) {
				_buf.Append("3");
			} else if (node.Value.Equals("ias_text_content")) {
				// alias for the text content kind
                _buf.Append("2");
			} else if (node.Value.Equals("ias_textcontent")) {
				// alias for the text content kind
                _buf.Append("2");
			} else if (node.Value.Equals("ias_binarycontent")) {
				// alias for the binary content kind
                _buf.Append("1");
			} else if (node.Value.Equals("ias_binary_content")) {
				// alias for the binary content kind
                _buf.Append("1");
			}
            else if (node.Kind == IdentifierKind.StoreIdentifier) 
            {
                // Only names that match no built-in reach here. The identifier's Kind picks a
                // store-only or message-only lookup, and any Kind other than those two gets the
                // combined lookup.
                AppendGetStoreProp(node.Value, _buf);
            }
            else if (node.Kind == IdentifierKind.MessageIdentifier) 
            {
                AppendGetMessageProp(node.Value, _buf);
            } 
            else 
            {
                AppendGetAnyProp(node.Value, _buf);
            }
        }

        /// <summary>
        /// Doubles every single quote so that a quote in the name stays part of the quoted SQL
        /// literal it is embedded in; e.g. o'k becomes o''k, and null passes through as null.
        /// </summary>
        private static string EscapeSql( string value )
        {
            return value == null ? null : value.Replace( "'", "''" );
        }

        /// <summary>
        /// Emits a call keyed by the current row's mv.msgid and the quoted name; e.g. the name
        /// color gives ml_qa_user_group.ml_qa_get_msg_prop( mv.msgid, 'color' ).
        /// </summary>
        private void AppendGetMessageProp(string propName, StringBuilder buf)
        {
            buf.Append( "ml_qa_user_group." );
            buf.Append( "ml_qa_get_msg_prop( ");
            buf.Append( "mv" );
            buf.Append( ".msgid, '");
            buf.Append( EscapeSql( propName ) + "' )" );
            // The Contains check keeps propRefs free of duplicates when a selector mentions the
            // same property more than once.
            if( !propRefs.Contains(propName) )
            {
				propRefs.Add(propName);
            }
        }
        
        /// <summary>
        /// Splits the name at its first dot. With no dot, it reads a global property by the whole
        /// name. Otherwise the text before the dot is the object and the rest is the property; e.g.
        /// q1.limit.max gives object q1 and property limit.max.
        /// </summary>
        private void AppendGetStoreProp(string propName, StringBuilder buf)
        {
            string O = null;
            string P = null;
            if( propName.IndexOf( '.' ) != -1 )
            {
                O = propName.Substring(0, propName.IndexOf( '.' ) );
                P = propName.Substring( propName.IndexOf( '.' ) + 1 );
            }
            
            if( O == null )
            {
                buf.Append( "ml_qa_user_group." );
                buf.Append( " ml_qa_get_global_property('"); 
                buf.Append( EscapeSql( propName ) );
                buf.Append( "' ) " );
            }
            else
            {
                buf.Append( "ml_qa_user_group." );
                buf.Append( "ml_qa_get_object_prop('");
                buf.Append( EscapeSql( O ) );
                buf.Append( "','" );
                buf.Append( EscapeSql( P ) );
                buf.Append( "' ) " );
            }
            
            // The unsplit name is what gets recorded, e.g. q1.limit rather than limit.
            if( !propRefs.Contains(propName) )
            {
				propRefs.Add(propName);
            }
        }

        /// <summary>
        /// Builds a CASE expression. If the repository props table holds a row for this message
        /// (mv.msgid) with exactly this name, the value from ml_qa_get_prop is used. Otherwise it
        /// falls back to the same store lookup as AppendGetStoreProp: global for undotted names,
        /// object-qualified for dotted ones. The existence test uses the whole name, dots included;
        /// only the fallback splits it.
        /// </summary>
        private void AppendGetAnyProp( string propName, StringBuilder buf )
        {
            string O = null;
            string P = null;

            if( propName.IndexOf( '.' ) != -1 )
            {
                O = propName.Substring(0, propName.IndexOf( '.' ) );
                P = propName.Substring( propName.IndexOf( '.' ) + 1 );
            }
            
            buf.Append( "case when exists( select 1 from " );
            buf.Append( "ml_qa_user_group.ml_qa_repository_props_client" );
            buf.Append( " t100 where " );
            buf.Append( "mv" );
            buf.Append( ".msgid = t100.msgid and t100.name = '" );
            buf.Append( EscapeSql( propName ) );
            buf.Append( "' ) then ( " );
            buf.Append( "ml_qa_user_group." );
            buf.Append( "ml_qa_get_prop( " ); 
            buf.Append( "mv" );
            buf.Append( ".msgid, '" );
            buf.Append( EscapeSql( propName ) + "' )" );
            buf.Append( " ) else ( " );
            
            if( O == null )
            {
                buf.Append( "ml_qa_user_group." );
                buf.Append( " ml_qa_get_global_property('"); 
                buf.Append( EscapeSql( propName ) );
                buf.Append( "' ) " );
            }
            else
            {
                buf.Append( "ml_qa_user_group." );
                buf.Append( "ml_qa_get_object_prop('");
                buf.Append( EscapeSql( O ) );
                buf.Append( "','" );
                buf.Append( EscapeSql( P ) );
                buf.Append( "' ) " );
            }
            
            // Closes the else branch and the CASE, so the whole lookup forms one parenthesised
            // operand.
            buf.Append( ") end " );
            
            if( !propRefs.Contains(propName) )
            {
				propRefs.Add(propName);
            }
        }
        
        /// <summary>
        /// Boolean literals become the integers 1 and 0. The listed numeric, string and type kinds
        /// are handed to the base rendering and return at once.
        /// </summary>
        protected override void Unparseb(LiteralNode node) 
        {
			switch (node.Kind)
			{
				case LiteralKind.DoubleType:
				case LiteralKind.LongType:
				case LiteralKind.NumericType:
				case LiteralKind.StringType:
				case LiteralKind.TypeType:
					base.Unparseb(node);
					return;
				case LiteralKind.FalseType:
					_buf.Append("0");
					break;
				case LiteralKind.TrueType:
					_buf.Append("1");
					break;
			}
        }

        /// <summary>
        /// Handles a dotted reference such as q1.limit, and RNode must be an IdentifierNode or the
        /// cast throws InvalidCastException. When LNode is also an identifier, the two are rejoined
        /// with a dot so that AppendGetAnyProp's first-dot split recovers object q1 and property
        /// limit. Otherwise LNode is ignored and only the right-hand name is looked up.
        /// </summary>
        protected override void Unparseb(RefNode node)
        {
            IdentifierNode idnode = (IdentifierNode) node.RNode;
            if (node.LNode.Type == NodeType.IdentifierType) 
            {
                IdentifierNode lidnode = (IdentifierNode) node.LNode;
                AppendGetAnyProp( lidnode.Value + "." + idnode.Value, _buf );           
            }    
            else
            {
                AppendGetAnyProp( idnode.Value, _buf);
            }
        }

    } // class SAExpressionUnparser

}
