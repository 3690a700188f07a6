/*
 * Presents a tick record held in a dynamic object as typed properties; each getter and setter
 * forwards to the same-named member of that object, so the wrapper stores no values itself and
 * every write lands on the wrapped object.
 */
namespace EvlaLia.Data.Wrappers.MQL.Types
{
    public class MqlTickWrapper
    {
        /// <summary>
        /// Members are bound at runtime, so a missing name fails only when that property is used.
        /// </summary>
        private readonly dynamic Obj;

        public MqlTickWrapper(dynamic obj)
        {
            Obj = obj;
        }

        public long  time    
        {  
            // The dynamic result is converted to long at runtime; a value with no implicit
            // conversion to long throws here.
            get { return Obj.time;    }
            set { Obj.time = value;   }     
        } 
        public double bid        
        {  
            get { return Obj.bid;     }
            set { Obj.bid  = value;   }     
        }  
        public double ask        
        {  
            get { return Obj.ask;     }
            set { Obj.ask  = value;   }     
        }  
        public double last       
        {  
            get { return Obj.last;    }
            set { Obj.last = value;   }     
        }  
        public ulong  volume     
        {  
            get { return Obj.volume;  }
            set { Obj.volume = value; }     
        } 
        public long  time_msc        
        {  
            get { return Obj.time_msc;  }
            set { Obj.time_msc = value; }     
        }  
        public uint   flags      
        {  
            get { return Obj.flags;   }
            set { Obj.flags = value;  }     
        } 
        public double volume_real
        {  
            get { return Obj.volume_real;     }
            set { Obj.volume_real = value;    }     
        }
    }
}
