/*
 * Routes parse-tree callbacks from the Grammatica parser library to one virtual hook per node
 * kind, chosen by the node's numeric id. Enter and Exit cover all thirteen token ids and all
 * eleven production ids, while Child covers only production ids. By default every hook passes the
 * node through: Enter hooks do nothing, Exit hooks return the node unchanged and AttachChild hooks
 * add the child. The tree therefore comes out exactly as parsed until a subclass overrides the
 * hooks it needs.
 */
using System;
using PerCederberg.Grammatica.Parser;

namespace Codes {
    internal abstract partial class NodeAnalyzer : Analyzer {
        /// <summary>
        /// Ids of token nodes. Each value must equal the id that parsing gives that token;
        /// otherwise nodes of that kind fall into the default branches and reach no hook.
        /// </summary>
        private enum TokenId {
            Eq = 1001,
            String = 1002,
            Comma = 1003,
            Lt = 1004,
            Html = 1005,
            Gt = 1006,
            Sp = 1007,
            Small = 1008,
            Pre = 1009,
            IdBuf = 1010,
            Slash = 1011,
            ExcId = 1012,
            Str = 1013
        }

        /// <summary>
        /// Ids of production nodes, kept in the 2000 range apart from token ids. This String member
        /// is separate from TokenId.String and has a different value (2011 rather than 1002).
        /// </summary>
        private enum ProductionId {
            Root = 2001,
            InQuote = 2002,
            InQuote2 = 2003,
            InQuote3 = 2004,
            InQuote4 = 2005,
            InQuote5 = 2006,
            InQuote6 = 2007,
            InQuote7 = 2008,
            Tag = 2009,
            InTag = 2010,
            String = 2011
        }

        /// <summary>
        /// Called when a node is entered. Token ids cast e to Token and production ids cast it to
        /// Production, so a node whose id and class disagree throws InvalidCastException; unknown
        /// ids are ignored.
        /// </summary>
        override public void Enter(Node e) {
            switch(e.GetId()) {
                case(int)TokenId.Eq: // =
                    EnterToken1001((Token)e);
                    break;
                case(int)TokenId.String: // \"[^\"]*\"
                    EnterToken1002((Token)e);
                    break;
                case(int)TokenId.Comma: // ,
                    EnterToken1003((Token)e);
                    break;
                case(int)TokenId.Lt: // Lt
                    EnterToken1004((Token)e);
                    break;
                case(int)TokenId.Html: // Html
                    EnterToken1005((Token)e);
                    break;
                case(int)TokenId.Gt: // Gt
                    EnterToken1006((Token)e);
                    break;
                case(int)TokenId.Sp: // Sp
                    EnterToken1007((Token)e);
                    break;
                case(int)TokenId.Small: // Small
                    EnterToken1008((Token)e);
                    break;
                case(int)TokenId.Pre: // Pre
                    EnterToken1009((Token)e);
                    break;
                case(int)TokenId.IdBuf: // [0-9a-zA-Z@%$#!=+-&]
                    EnterToken1010((Token)e);
                    break;
                case(int)TokenId.Slash: // /
                    EnterToken1011((Token)e);
                    break;
                case(int)TokenId.ExcId: // [^<\"\\43@]+
                    EnterToken1012((Token)e);
                    break;
                case(int)TokenId.Str: // [^<]
                    EnterToken1013((Token)e);
                    break;
                case(int)ProductionId.Root: // Root
                    EnterProduction2001((Production)e);
                    break;
                case(int)ProductionId.InQuote: // InQuote
                    EnterProduction2002((Production)e);
                    break;
                case(int)ProductionId.InQuote2: // InQuote2
                    EnterProduction2003((Production)e);
                    break;
                case(int)ProductionId.InQuote3: // InQuote3
                    EnterProduction2004((Production)e);
                    break;
                case(int)ProductionId.InQuote4: // InQuote4
                    EnterProduction2005((Production)e);
                    break;
                case(int)ProductionId.InQuote5: // InQuote5
                    EnterProduction2006((Production)e);
                    break;
                case(int)ProductionId.InQuote6: // InQuote6
                    EnterProduction2007((Production)e);
                    break;
                case(int)ProductionId.InQuote7: // InQuote7
                    EnterProduction2008((Production)e);
                    break;
                case(int)ProductionId.Tag: // Tag
                    EnterProduction2009((Production)e);
                    break;
                case(int)ProductionId.InTag: // InTag
                    EnterProduction2010((Production)e);
                    break;
                case(int)ProductionId.String: // String
                    EnterProduction2011((Production)e);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Called when a node is finished; the returned node is what Grammatica keeps in the tree
        /// in place of e, and any unknown id keeps e unchanged.
        /// </summary>
        override public Node Exit(Node e) {
            switch(e.GetId()) {
                case(int)TokenId.Eq: // =
                    return ExitToken1001((Token)e);
                case(int)TokenId.String: // \"[^\"]*\"
                    return ExitToken1002((Token)e);
                case(int)TokenId.Comma: // ,
                    return ExitToken1003((Token)e);
                case(int)TokenId.Lt: // Lt
                    return ExitToken1004((Token)e);
                case(int)TokenId.Html: // Html
                    return ExitToken1005((Token)e);
                case(int)TokenId.Gt: // Gt
                    return ExitToken1006((Token)e);
                case(int)TokenId.Sp: // Sp
                    return ExitToken1007((Token)e);
                case(int)TokenId.Small: // Small
                    return ExitToken1008((Token)e);
                case(int)TokenId.Pre: // Pre
                    return ExitToken1009((Token)e);
                case(int)TokenId.IdBuf: // [0-9a-zA-Z@%$#!=+-&]
                    return ExitToken1010((Token)e);
                case(int)TokenId.Slash: // /
                    return ExitToken1011((Token)e);
                case(int)TokenId.ExcId: // [^<\"\\43@]+
                    return ExitToken1012((Token)e);
                case(int)TokenId.Str: // [^<]
                    return ExitToken1013((Token)e);
                case(int)ProductionId.Root: // Root
                    return ExitProduction2001((Production)e);
                case(int)ProductionId.InQuote: // InQuote
                    return ExitProduction2002((Production)e);
                case(int)ProductionId.InQuote2: // InQuote2
                    return ExitProduction2003((Production)e);
                case(int)ProductionId.InQuote3: // InQuote3
                    return ExitProduction2004((Production)e);
                case(int)ProductionId.InQuote4: // InQuote4
                    return ExitProduction2005((Production)e);
                case(int)ProductionId.InQuote5: // InQuote5
                    return ExitProduction2006((Production)e);
                case(int)ProductionId.InQuote6: // InQuote6
                    return ExitProduction2007((Production)e);
                case(int)ProductionId.InQuote7: // InQuote7
                    return ExitProduction2008((Production)e);
                case(int)ProductionId.Tag: // Tag
                    return ExitProduction2009((Production)e);
                case(int)ProductionId.InTag: // InTag
                    return ExitProduction2010((Production)e);
                case(int)ProductionId.String: // String
                    return ExitProduction2011((Production)e);
                default:
                    return e;
            }
        }

        /// <summary>
        /// Called to attach child v to production e. Only production ids are routed here; for any
        /// other id the default branch does nothing, and v is not added to e.
        /// </summary>
        override public void Child(Production e, Node v) {
            // e is read as a Node only to get its id.
            switch(((Node)e).GetId()) {
                case(int)ProductionId.Root: // Root
                    AttachChild2001(e, v);
                    break;
                case(int)ProductionId.InQuote: // InQuote
                    AttachChild2002(e, v);
                    break;
                case(int)ProductionId.InQuote2: // InQuote2
                    AttachChild2003(e, v);
                    break;
                case(int)ProductionId.InQuote3: // InQuote3
                    AttachChild2004(e, v);
                    break;
                case(int)ProductionId.InQuote4: // InQuote4
                    AttachChild2005(e, v);
                    break;
                case(int)ProductionId.InQuote5: // InQuote5
                    AttachChild2006(e, v);
                    break;
                case(int)ProductionId.InQuote6: // InQuote6
                    AttachChild2007(e, v);
                    break;
                case(int)ProductionId.InQuote7: // InQuote7
                    AttachChild2008(e, v);
                    break;
                case(int)ProductionId.Tag: // Tag
                    AttachChild2009(e, v);
                    break;
                case(int)ProductionId.InTag: // InTag
                    AttachChild2010(e, v);
                    break;
                case(int)ProductionId.String: // String
                    AttachChild2011(e, v);
                    break;
                default:
                    break;
            }
        }

		/// <summary>
		/// Token hooks come in Enter/Exit pairs whose numbers follow the TokenId values; this pair
		/// is for Eq. Both are empty pass-throughs here.
		/// </summary>
		public virtual void EnterToken1001(Token e) {
		}
        /// <summary>
        /// Returning e keeps the token as parsed; an override can return a different node to put in
        /// its place.
        /// </summary>
        public virtual Node ExitToken1001(Token e) {
            return e;
        }

		/// <summary>
		/// Hook pair for TokenId.String, the quoted-text token, which is separate from the String
		/// production hooks numbered 2011.
		/// </summary>
		public virtual void EnterToken1002(Token e) {
		}
        public virtual Node ExitToken1002(Token e) {
            return e;
        }

		/// <summary>
		/// Hook pair for TokenId.Comma.
		/// </summary>
		public virtual void EnterToken1003(Token e) {
		}
        public virtual Node ExitToken1003(Token e) {
            return e;
        }

		/// <summary>
		/// Hook pair for TokenId.Lt; the Html, Gt, Sp, Small and Pre pairs below have the same
		/// empty defaults.
		/// </summary>
		public virtual void EnterToken1004(Token e) {
		}
        public virtual Node ExitToken1004(Token e) {
            return e;
        }

		public virtual void EnterToken1005(Token e) {
		}
        public virtual Node ExitToken1005(Token e) {
            return e;
        }

		/// <summary>
		/// Hook pair for TokenId.Gt; override Enter to observe the token and Exit to replace it.
		/// </summary>
		public virtual void EnterToken1006(Token e) {
		}
        public virtual Node ExitToken1006(Token e) {
            return e;
        }

		public virtual void EnterToken1007(Token e) {
		}
        public virtual Node ExitToken1007(Token e) {
            return e;
        }

		public virtual void EnterToken1008(Token e) {
		}
        public virtual Node ExitToken1008(Token e) {
            return e;
        }

		public virtual void EnterToken1009(Token e) {
		}
        public virtual Node ExitToken1009(Token e) {
            return e;
        }

		/// <summary>
		/// Hook pair for TokenId.IdBuf.
		/// </summary>
		public virtual void EnterToken1010(Token e) {
		}
        public virtual Node ExitToken1010(Token e) {
            return e;
        }

		/// <summary>
		/// Hook pair for TokenId.Slash.
		/// </summary>
		public virtual void EnterToken1011(Token e) {
		}
        public virtual Node ExitToken1011(Token e) {
            return e;
        }

		/// <summary>
		/// Hook pair for TokenId.ExcId.
		/// </summary>
		public virtual void EnterToken1012(Token e) {
		}
        public virtual Node ExitToken1012(Token e) {
            return e;
        }

		/// <summary>
		/// Hook pair for TokenId.Str, the highest token id; no token id above 1013 has a hook.
		/// </summary>
		public virtual void EnterToken1013(Token e) {
		}
        public virtual Node ExitToken1013(Token e) {
            return e;
        }

		/// <summary>
		/// Production hooks come in threes (Enter, Exit and AttachChild), numbered after the
		/// ProductionId values; this set is for Root.
		/// </summary>
		public virtual void EnterProduction2001(Production e) {
		}
        /// <summary>
        /// Whatever this returns for Root is what parsing keeps as the top of the tree.
        /// </summary>
        public virtual Node ExitProduction2001(Production e) {
            return e;
        }

		/// <summary>
		/// The default attach appends v to e's children in the order they arrive; an override that
		/// does not call AddChild leaves v out of the tree.
		/// </summary>
		public virtual void AttachChild2001(Production e, Node v) {
			e.AddChild(v);
		}

		/// <summary>
		/// Hooks for InQuote; InQuote2 through InQuote7 below use the same defaults.
		/// </summary>
		public virtual void EnterProduction2002(Production e) {
		}
        public virtual Node ExitProduction2002(Production e) {
            return e;
        }

		/// <summary>
		/// Children of an InQuote production are attached unchanged.
		/// </summary>
		public virtual void AttachChild2002(Production e, Node v) {
			e.AddChild(v);
		}

		public virtual void EnterProduction2003(Production e) {
		}
        public virtual Node ExitProduction2003(Production e) {
            return e;
        }

		public virtual void AttachChild2003(Production e, Node v) {
			e.AddChild(v);
		}

		public virtual void EnterProduction2004(Production e) {
		}
        public virtual Node ExitProduction2004(Production e) {
            return e;
        }

		public virtual void AttachChild2004(Production e, Node v) {
			e.AddChild(v);
		}

		/// <summary>
		/// Hooks for InQuote4.
		/// </summary>
		public virtual void EnterProduction2005(Production e) {
		}
        public virtual Node ExitProduction2005(Production e) {
            return e;
        }

		public virtual void AttachChild2005(Production e, Node v) {
			e.AddChild(v);
		}

		public virtual void EnterProduction2006(Production e) {
		}
        public virtual Node ExitProduction2006(Production e) {
            return e;
        }

		public virtual void AttachChild2006(Production e, Node v) {
			e.AddChild(v);
		}

		public virtual void EnterProduction2007(Production e) {
		}
        public virtual Node ExitProduction2007(Production e) {
            return e;
        }

		public virtual void AttachChild2007(Production e, Node v) {
			e.AddChild(v);
		}

		/// <summary>
		/// Hooks for InQuote7, the last of the InQuote group.
		/// </summary>
		public virtual void EnterProduction2008(Production e) {
		}
        public virtual Node ExitProduction2008(Production e) {
            return e;
        }

		public virtual void AttachChild2008(Production e, Node v) {
			e.AddChild(v);
		}

		/// <summary>
		/// Hooks for the Tag production.
		/// </summary>
		public virtual void EnterProduction2009(Production e) {
		}
        public virtual Node ExitProduction2009(Production e) {
            return e;
        }

		/// <summary>
		/// Children of a Tag production are added in the order Child receives them.
		/// </summary>
		public virtual void AttachChild2009(Production e, Node v) {
			e.AddChild(v);
		}

		/// <summary>
		/// Hooks for the InTag production.
		/// </summary>
		public virtual void EnterProduction2010(Production e) {
		}
        public virtual Node ExitProduction2010(Production e) {
            return e;
        }

		public virtual void AttachChild2010(Production e, Node v) {
			e.AddChild(v);
		}

		/// <summary>
		/// Hooks for the String production, separate from the String token hooks numbered 1002.
		/// </summary>
		public virtual void EnterProduction2011(Production e) {
		}
        public virtual Node ExitProduction2011(Production e) {
            return e;
        }

		/// <summary>
		/// Highest production hook; Child routes no id above 2011.
		/// </summary>
		public virtual void AttachChild2011(Production e, Node v) {
			e.AddChild(v);
		}
	}
}
