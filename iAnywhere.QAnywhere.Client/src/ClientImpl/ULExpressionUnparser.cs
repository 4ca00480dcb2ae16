/*
 * Turns the identifier, literal and dotted-reference nodes of a parsed selector expression into
 * UltraLite SQL text appended to the inherited _buf. Built-in ias_ names map to columns of the row
 * aliases dr, sdr and mr, to date expressions or to integer constants, so the text only works
 * inside a query that supplies those aliases. Other identifiers become inline subqueries over the
 * ml_qa_user_group nosync property tables rather than function calls. These check the message's
 * property rows, then the global rows with client 'c', then those with client 'd'. Each referenced
 * property name is added once to the inherited propRefs collection.
 */
using System;
using System.Text;

namespace iAnywhere.QAnywhere.ClientImpl
{
    /// <summary>
    /// UltraLite-specific subclass of ExpressionUnparser.  This class translates pre-defined
    /// QAnywhere properties (e.g. sender and originator) into their SQL database equivalents.
    /// </summary>
    /// <see cref="ExpressionUnparser"/>
    internal class ULExpressionUnparser : ExpressionUnparser
    {
        public ULExpressionUnparser() : base()
        {
        }

        /// <summary>
        /// Exact, case-sensitive matches on built-in names come first, so an identifier spelled
        /// like one is translated that way whatever its Kind. Only unmatched names reach the
        /// Kind-based property lookups at the end.
        /// </summary>
        protected override void Unparseb(IdentifierNode node)
        {
            if (node.Value.Equals("ias_address")) 
            {
                // Substring positions start at 1, so this drops the first character of dr.address,
                // the single character that Utility.FromCanonicalAddress also strips.
                _buf.Append("substring( dr.address, 2)");
            } 
            else if (node.Value.Equals("ias_originator")) 
            {
                _buf.Append("dr.originator");
            }
            else if (node.Value.Equals("ias_status")) 
            {
                _buf.Append("dr.status");
            }
            else if (node.Value.Equals("ias_uploaded")) 
            {
                // Transmission status comes from the sdr alias, not dr, so the enclosing query
                // must provide both; the two names give the same column.
                _buf.Append("sdr.SyncStatus");
            }
            else if (node.Value.Equals("ias_transmissionstatus")) 
            {
                _buf.Append("sdr.SyncStatus");
            }
            else if (node.Value.Equals("ias_statustime")) 
            {
                _buf.Append("dr.statustime");
            }
            else if (node.Value.Equals("ias_expires")) 
            {
                _buf.Append("dr.expires");
            }
            else if (node.Value.Equals("ias_priority")) 
            {
                _buf.Append("dr.priority");
            }
            else if (node.Value.Equals("ias_kind"))
            {
                // Keeps the low four bits of dr.kind; e.g. 33 (binary 100001) gives 1.
                _buf.Append("dr.kind & " + 15);
            }
            else if (node.Value.Equals("ias_content")) 
            {
                _buf.Append("mr.content");
            }
            else if (node.Value.Equals("ias_contentsize")) 
            {
                _buf.Append("dr.contentsize");
            }
            else if (node.Value.Equals("ias_currenttime")) 
            {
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
                // State and transmission names become integer literals. Alternative spellings,
                // such as cancelled and canceled or do_not_transmit and donottransmit, give the
                // same value.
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
                // Kind selects a store-only or message-only lookup, and any other Kind gets the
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
        /// Doubles single quotes so that a quote in the property name is kept as part of the quoted
        /// literal; e.g. it's becomes it''s.
        /// </summary>
        private static string EscapeSql( string value )
        {
            return value == null ? null : value.Replace( "'", "''" );
        }
        
        /// <summary>
        /// Produces a three-branch CASE. If a nosync repository row exists for this message
        /// (dr.msgid) with the name, its value is returned. Otherwise, if a global row with client
        /// 'c' exists, that value is returned. Failing both, it returns the value of the client 'd'
        /// global row, which is NULL when there is none, because a scalar subquery over no rows
        /// yields NULL. The name is never split at a dot, so q1.limit is looked up as one literal
        /// name.
        /// </summary>
        private void AppendGetAnyProp( string propName, StringBuilder buf )
        {
            buf.Append( "case when exists( select 1 from ");
            buf.Append( "ml_qa_user_group.ml_qa_repository_props_client_nosync" );
            buf.Append( " t100 where " );
            buf.Append( "dr" );
            buf.Append( ".msgid = t100.msgid and t100.name = '");
			buf.Append( EscapeSql( propName ) );
            buf.Append( "') then " );
            buf.Append( "(select " );
            buf.Append( "t100.value" );
            buf.Append( " from " );
            buf.Append( "ml_qa_user_group.ml_qa_repository_props_client_nosync" );
            buf.Append( " t100 where " );
            buf.Append( "dr" );
            buf.Append( ".msgid = t100.msgid and t100.name = '");
            buf.Append( EscapeSql( propName ) + "'");
            buf.Append( ") when exists(select 1 from " );
            buf.Append( "ml_qa_user_group.ml_qa_global_props_client_nosync" );
            buf.Append( " t100 where " );
            buf.Append( "t100.name = '" );
            buf.Append( EscapeSql( propName ) );
            buf.Append( "' and t100.client='c') then " );
            buf.Append( "(select " );
            buf.Append( "t100.value" );
            buf.Append( " from " );
            buf.Append( "ml_qa_user_group.ml_qa_global_props_client_nosync" );
            buf.Append( " t100 where " );
            buf.Append( "t100.name = '" );
            buf.Append( EscapeSql( propName ) );
            buf.Append( "' and t100.client='c' " );
            buf.Append( ") else " );
            buf.Append( "(select " );
            buf.Append( "t100.value" );
            buf.Append( " from " );
            buf.Append( "ml_qa_user_group.ml_qa_global_props_client_nosync" );
            buf.Append( " t100 where " );
            buf.Append( "t100.name = '" );
            buf.Append( EscapeSql( propName ) );
            buf.Append( "' and t100.client='d' " );
            buf.Append( ") end " );
            // Records the full name once, dots included.
            if( !propRefs.Contains(propName) )
            {
				propRefs.Add(propName);
            }
        }
        
        /// <summary>
        /// The global half of AppendGetAnyProp: it returns the client 'c' row's value if present,
        /// otherwise the client 'd' row's value or NULL, and it never looks at message rows.
        /// </summary>
        private void AppendGetStoreProp( string propName, StringBuilder buf )
        {
			buf.Append( "case when exists(select 1 from " );
			buf.Append( "ml_qa_user_group.ml_qa_global_props_client_nosync" );
			buf.Append( " t100 where " );
			buf.Append( "t100.name = '" );
			buf.Append( EscapeSql( propName ) );
			buf.Append( "' and t100.client='c') then " );
			buf.Append( "(select " );
			buf.Append( "t100.value" );
			buf.Append( " from " );
			buf.Append( "ml_qa_user_group.ml_qa_global_props_client_nosync" );
			buf.Append( " t100 where " );
			buf.Append( "t100.name = '" );
			buf.Append( EscapeSql( propName ) );
			buf.Append( "' and t100.client='c' " );
			buf.Append( ") else " );
			buf.Append( "(select " );
			buf.Append( "t100.value" );
			buf.Append( " from " );
			buf.Append( "ml_qa_user_group.ml_qa_global_props_client_nosync" );
			buf.Append( " t100 where " );
			buf.Append( "t100.name = '" );
			buf.Append( EscapeSql( propName ) );
			buf.Append( "' and t100.client='d' " );
			buf.Append( ") end " );
            if( !propRefs.Contains(propName) )
            {
				propRefs.Add(propName);
            }
        }

        /// <summary>
        /// A bare scalar subquery for the message's own row, yielding NULL when dr.msgid has no
        /// property of this name. E.g. color gives (select t100.value from
        /// ml_qa_user_group.ml_qa_repository_props_client_nosync t100 where dr.msgid = t100.msgid
        /// and t100.name = 'color').
        /// </summary>
        private void AppendGetMessageProp( string propName, StringBuilder buf )
        {
            buf.Append( "(select " );
            buf.Append( "t100.value" );
            buf.Append( " from " );
            buf.Append( "ml_qa_user_group.ml_qa_repository_props_client_nosync" );
            buf.Append( " t100 where " );
            buf.Append( "dr" );
            buf.Append( ".msgid = t100.msgid and t100.name = '");
            buf.Append( EscapeSql( propName ) + "')" );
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
        /// RNode must be an IdentifierNode or the cast throws. A left identifier is rejoined as
        /// left.right, and that whole string is the name looked up, because AppendGetAnyProp here
        /// does not split it. A non-identifier left side is dropped.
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

    } // class ULExpressionUnparser

}
