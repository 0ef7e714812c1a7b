/*
 * Describes a connection for Lsapi; a new instance starts at version 200 with feature bits "1",
 * and only Type is left for callers to fill in.
 */
namespace com.sap.nw.nwbc.model.api.runtime
{
   public class LsapiInfo
   {
       public LsapiConnectionType Type { get; set; }
       public int Version { get; set; }
       public string FeatureBits { get; set; }

       public LsapiInfo()
       {
           Version = 200;
           FeatureBits = "1";
       }

   }
}
