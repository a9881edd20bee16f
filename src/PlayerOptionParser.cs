/*
 * Parses two kinds of XML text through XMLParser: a catalogue of option definitions and a player
 * record. ParseOptions is static and returns a new dictionary of Option objects keyed by OptionID,
 * skipping invisible ones unless asked to include them. ParseRecord fills this instance's handle,
 * bang count and m_PlayerOptions, a two-level tree in which entries naming a positive parent are
 * stored in that parent's m_Children. A child may name its parent before the parent's own entry
 * appears, so a placeholder is created and later replaced with its children kept. ConvertToBool
 * reads the text flags, and GetChildDictFromParentID gets or creates a parent's child table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerOptionParser
{   
    /// <summary>
    /// Option definitions keep their parent link only as ParentOptionID; ParseOptions never fills
    /// m_Children.
    /// </summary>
    public class Option // (settings)
    {
        public int OptionID = -1;
        public string Title = string.Empty;
        public string Description = string.Empty;
        public string Type = string.Empty;
        public int Cost = 0;
        public int CostBang = 0;
        public int RewardBang = 0;        
        public bool AutoSet = false;
        public int ParentOptionID = -1;
        public bool IsRepeatable = false;
        public int WallPostID = -1;
        public bool Available = false;
        
        // these arent binary parse
        public Dictionary<int, Option> m_Children = null; 
        
        public override string ToString()
        {
            // Children are appended recursively through their own ToString, so the text grows with
            // the whole subtree.
            string Desc = "Option:" + Title + ",d:" + Description + ",c:" + Cost + ",a:" + AutoSet + ",r:" + IsRepeatable + ",g:" ;
            if( m_Children != null )
            {
                Desc += ",Children:";
                foreach( KeyValuePair<int, Option> KVP in m_Children )
                {
                    Desc +="Key:" + KVP.Key + "," + KVP.Value.ToString();                
                }
            }
            return Desc;
        }
    } 
    
    
    public class OptionValue // (user record)
    {
        /// <summary>
        /// Distinct negative values that Progress can be compared against. The parser copies
        /// whatever number the record holds, so a record progress of -1 equals s_ProgressCompleted.
        /// </summary>
        public static float s_ProgressCompleted = -1.0f;
        public static float s_ProgressPurchased = -2.0f;
        public static float s_ProgressScenarioCompleted = -3.0f;        
        
        // using floats to designate special cases.                         
        public float Progress = 0.0f;
       
        public int OptionID = -1;
        /// <summary>
        /// Stays -1 when the record names no parent; ParseRecord treats any value of 0 or below as
        /// top-level.
        /// </summary>
        public int ParentOptionID = -1;
        
        /// <summary>
        /// Null until this value gains a child; ParseRecord and GetChildDictFromParentID create it
        /// on demand.
        /// </summary>
        public Dictionary<int, OptionValue> m_Children = null;       
        public OptionValue( int InOptionID )
        {                                 
            OptionID = InOptionID;
        }      
        
        public override string ToString()
        {            
            return "id:" + OptionID + ",pid:" +ParentOptionID  + ",p:" +Progress;
        }      
    };

    
    public int m_CurrentBang = 0;    
    public string m_Handle = string.Empty;     
    
    // Player Option ID -> OptionValue (complex crap or something simple.
    public Dictionary<int, OptionValue> m_PlayerOptions = new Dictionary<int, OptionValue>(); 
    
            
    
    /// <summary>
    /// Returns an empty dictionary when the text does not parse or has no option nodes.
    /// </summary>
    public static Dictionary<int, Option> ParseOptions( string XMLText, bool IncludeInvisible)
    {
        Dictionary<int, Option> Options = new Dictionary<int, Option>();
        XMLParser parser = new XMLParser();
        XMLNode instance = parser.Parse(XMLText);
        if (instance != null)
        {
            XMLNodeList OptionList = instance.GetNodeList( "ArrayOfOption>0>option" );
            if (OptionList != null)
            {
                for (int a = 0; a < OptionList.Count; a++)
                {
                    XMLNode CurOption = (XMLNode)OptionList[a];
                    Option NewOption = new Option();
                    // Convert.ToInt32 throws FormatException on empty or non-numeric text, so
                    // optionID, cost, rewardBang and wallPostID must hold numbers. costBang and
                    // parentOptionID are length-checked first and default to 0 and -1.
                    NewOption.OptionID = Convert.ToInt32(CurOption.GetValue( "optionID>0>_text" ));
                    NewOption.Title = CurOption.GetValue("title>0>_text");
                    NewOption.Description = CurOption.GetValue("description>0>_text");
                                   
                    NewOption.Type = CurOption.GetValue( "type>0>_text" );
                    NewOption.Cost = Convert.ToInt32(CurOption.GetValue("cost>0>_text"));

                    string CostBang = CurOption.GetValue( "costBang>0>_text" );
                    NewOption.CostBang = (CostBang.Length > 0) ? Convert.ToInt32( CostBang ) : 0;
                    
                    NewOption.RewardBang = Convert.ToInt32( CurOption.GetValue( "rewardBang>0>_text" ) );                    
                                            
                    NewOption.AutoSet = ConvertToBool(CurOption.GetValue("autoSet>0>_text"));
                    
                    string ParentID = CurOption.GetValue( "parentOptionID>0>_text" );
                    NewOption.ParentOptionID = (ParentID.Length > 0) ? Convert.ToInt32( ParentID ) : -1;
                                                                              
                    NewOption.IsRepeatable = ConvertToBool(CurOption.GetValue("isRepeatable>0>_text"));                    
                    NewOption.WallPostID = Convert.ToInt32( CurOption.GetValue( "wallPostID>0>_text" ) );
                    NewOption.Available = ConvertToBool(CurOption.GetValue("available>0>_text"));
                                
                    // Visibility only filters; it is not stored on the Option.
                    bool Visible = ConvertToBool(CurOption.GetValue("visible>0>_text"));                    
                    
                    // Dictionary.Add throws ArgumentException if two included options share an
                    // optionID.
                    if(Visible || IncludeInvisible)                                
                        Options.Add( NewOption.OptionID, NewOption );            
                }
            }
        }
        return Options;
    }
    
    
    /// <summary>
    /// Returns true only when a non-empty handle was read; bang and options are parsed either way.
    /// m_PlayerOptions is not cleared first, so each call adds to or replaces entries from earlier
    /// calls.
    /// </summary>
    public bool ParseRecord( string text )
    {
        bool ret = false;        
        XMLParser parser = new XMLParser();
        XMLNode instance = parser.Parse(text);
        if (instance != null)
        {
            // Only the first player element under the first PlayerDetail is read.
            XMLNode PlayerDetail = instance.GetNode("PlayerDetail>0>player>0");
            if (PlayerDetail != null)
            {
                string Handle = PlayerDetail.GetValue("handle>0>_text");
                if (Handle != null && Handle.Length > 0)
                {                    
                    m_Handle = Handle;
                    ret = true;
                }
                             
                m_CurrentBang = Convert.ToInt32( PlayerDetail.GetValue("bang>0>_text") );
                
            }
            else
            {
                Debug.Log("Null playerdetail");
            }

            // Now we have to parse stuff like a romulan warbird
            XMLNodeList OptionList = instance.GetNodeList("PlayerDetail>0>options>0>Opt");
            
            // lets go and scour the array for the node of the selected perk entry
            if (OptionList != null)
            {                
                for (int a = 0; a < OptionList.Count; a++)
                {
                    int OptionID = Convert.ToInt32(((XMLNode)OptionList[a]).GetValue("optionID>0>_text"));
                    
                    // make a new record
                    OptionValue NewOptionValue = new OptionValue(OptionID);
                    string ParentOptionID = ((XMLNode)OptionList[a]).GetValue("parentOption>0>_text");
                    if (ParentOptionID != null && ParentOptionID.Length > 0)
                    {
                        NewOptionValue.ParentOptionID = Convert.ToInt32(ParentOptionID);
                    }
                    
                    // grab the progress value if it exists - this is the only part of it we ever use
                    string Progress = ((XMLNode)OptionList[a]).GetValue("progress>0>_text");
                    if(Progress != null && Progress.Length > 0)
                    {
                        // InvariantCulture makes "0.5" parse with a dot as the decimal separator
                        // whatever the device locale.
                        NewOptionValue.Progress = Convert.ToSingle( Progress, System.Globalization.CultureInfo.InvariantCulture ); 
                    }
                    
                    // and add to the correct list
                    if (NewOptionValue.ParentOptionID > 0)
                    {
                        // Parents are looked up only in the top-level map. A record whose parent
                        // is itself a child therefore gets a separate top-level placeholder with
                        // that id, so the tree stays two levels deep.
                        OptionValue ParentOptionValue = null;
                        
                        // Go in and bring this guy to life                                
                        if(!m_PlayerOptions.TryGetValue( NewOptionValue.ParentOptionID, out ParentOptionValue ) )
                        {
                            // The placeholder parent has Progress 0 and no parent of its own.
                            // Example: child 12 of parent 5, listed before option 5, creates
                            // placeholder 5 holding {12}. When option 5 is read, the top-level
                            // branch replaces the placeholder and carries {12} over.
                            ParentOptionValue = new OptionValue( NewOptionValue.ParentOptionID );
                            m_PlayerOptions.Add( NewOptionValue.ParentOptionID, ParentOptionValue );
                            ParentOptionValue.m_Children = new Dictionary<int, OptionValue>();
                        }
                        else if(ParentOptionValue.m_Children == null)
                        {                            
                            // A parent already stored as a plain top-level entry has no child
                            // table yet. The Add that follows throws ArgumentException if the same
                            // child id appears twice under one parent.
                            ParentOptionValue.m_Children = new Dictionary<int, OptionValue>();
                        }
                        
                        // finally, we know we have a valid parent and there should be no child conflicts
                        ParentOptionValue.m_Children.Add( OptionID, NewOptionValue );                        
                    }
                    else // there is no parent
                    {
                        // A top-level entry replaces any earlier one with the same id, so Progress
                        // and parent come from the latest entry while the children gathered so far
                        // are kept.
                        OptionValue TestOption=null;
                        if( m_PlayerOptions.TryGetValue( OptionID, out TestOption ) )
                        {
                            // don't delete children - we need them! but replace the parent's state
                            NewOptionValue.m_Children = TestOption.m_Children;
                            m_PlayerOptions[OptionID] = NewOptionValue;
                        }
                        else
                        {
                            m_PlayerOptions.Add( OptionID, NewOptionValue );
                        }
                    }
                }                                
            }
        }
        else
        {
            Debug.Log("Failed to load a parsed user record");
        }               
        return ret;
    }
    
    /// <summary>
    /// Case is folded with ToLower, so "YES", "True" and "Y" all count as true. Any other text,
    /// including "2", "on" or an empty string, is false. A null input throws NullReferenceException
    /// at ToLower.
    /// </summary>
    public static bool ConvertToBool( string InputString )
    {
        InputString = InputString.ToLower();
        
        if (InputString == "true" ||
            InputString == "t" ||
            InputString == "yes" ||
            InputString == "1" ||
            InputString == "y")
        {
            return true;
        }
        else
        {
            return false;
        }                
    }       
    
    
    /// <summary>
    /// Gets the child dictionary from parent ID.
    /// There was no nice way to allocate a const dictionary, so do this.
    /// </summary>
    /// <returns>
    /// The child dictionary from parent IDO.
    /// </returns>
    /// <param name='ParentOptionID'>
    /// Target.
    /// </param>
    /// <param name='PlayerOptions'>
    /// CompletedOptions.
    /// </param>
    public static Dictionary<int, OptionValue> GetChildDictFromParentID(int ParentOptionID, ref Dictionary<int, OptionValue> PlayerOptions)
    {
        // i wish there was a const get
        if( PlayerOptions.ContainsKey( ParentOptionID) )
        {         
            // An existing parent gets a child table if it had none. The returned dictionary is the
            // live one, so additions made through it show up in the tree.
            OptionValue ParentOptionValue = PlayerOptions[ParentOptionID];
            if( ParentOptionValue.m_Children == null )
            {
                ParentOptionValue.m_Children= new Dictionary<int, OptionValue>();
            }
            return ParentOptionValue.m_Children;
        }
        else
        {
            // A missing parent is added as a placeholder with an empty table, so even a lookup
            // changes PlayerOptions.
            OptionValue NewOption = new OptionValue( ParentOptionID );
            PlayerOptions.Add( ParentOptionID, NewOption );
            NewOption.m_Children = new Dictionary<int, OptionValue>();
            return NewOption.m_Children;
        }                   
    }
}
