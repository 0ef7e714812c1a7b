namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// Simple class to store a uuid with its description
    /// </summary>
    public class SapLogonDescription
    {
        public SapLogonDescription(string uuid, string name)
        {
            Uuid = uuid;
            Name = name;
        }

        public string Uuid { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return "Name: " + Name + "; UUID: " + Uuid;
        }
    }
}
