namespace AtlasStartupWpf
{
    // One startup item.
    public class StartupItem
    {
        public string Name { get; set; }
        public string Friendly { get; set; }           // ชื่อภาษาคน (จาก DB)
        /// <summary>
        /// This is the resolved location of the file, and it is the third text searched by
        /// ProgramDb.Lookup and IsNoisy.
        /// </summary>
        public string Path { get; set; }               // full path to file (resolved)
        public string Exe { get; set; }                // exe basename
        public string Source { get; set; }
        public string SourceLabel { get; set; }        // human label
        public string When { get; set; }               // เปิดตอนไหน
        /// <summary>
        /// This is the registry value name that identifies the entry when it is removed.
        /// </summary>
        public string KeyName { get; set; }            // value name to remove
        public string Publisher { get; set; }
        public bool Signed { get; set; }
        public bool FileExists { get; set; }
        public bool Disabled { get; set; }

        // ฐานข้อมูล + คำตัดสิน
        public bool InDb { get; set; }                 // รู้จักในฐานข้อมูลโปรแกรม
        /// <summary>
        /// This is set when an item that was turned off earlier is found enabled again.
        /// </summary>
        public bool CameBack { get; set; }             // เคยปิดไปแล้วแต่กลับมา
        public string Verdict { get; set; }
        public string Ghost { get; set; }
        public string Color { get; set; }

        // ข้อมูลจากฐานข้อมูล
        public string What { get; set; }               // ใช้ทำอะไร ภาษาง่าย ๆ
        public string IfOff { get; set; }              // ถ้าปิดแล้วจะเป็นยังไง
        public string Why { get; set; }                // เหตุผลที่บอกว่าควรปิด/เก็บ

        // การปฏิบัติ
        public bool CanAct { get; set; }               // มีปุ่ม หยุด ได้ไหม
        /// <summary>
        /// This marks items whose change needs administrator rights, for example machine-wide
        /// startup locations.
        /// </summary>
        public bool NeedsAdmin { get; set; }           // ต้องใช้สิทธิ์ผู้ดูแลระบบ

        // ข้อมูลประกอบการตัดสินใจ
        public int Rank { get; set; }                  // ลำดับ
        public bool Running { get; set; }              // กำลังรันอยู่
        public long RamMb { get; set; }                // กินแรมเท่าไร (MB)
        /// <summary>
        /// Startup delay in seconds.
        /// </summary>
        public int DelaySec { get; set; }              // วินาที
        public bool Noisy { get; set; }                // ตัวอัปเดต / ของแถมที่เปิดพร้อมเครื่องโดยไม่จำเป็น
        public bool SlowsExit { get; set; }            // ตอนปิดเครื่องจะชะลอการปิด
        public string NoActReason { get; set; }        // เหตุผลที่ไม่มีปุ่มหยุด
        /// <summary>
        /// When this is true, stopping the parent alone may not stick, because the services bound
        /// to it can start it again.
        /// </summary>
        public bool HasDependents { get; set; }        // มีบริการย่อยผูกอยู่ (ปิดแม่แล้วลูกกลับมา)
    }

    // One row of the program database (ProgramDb).
    public class DbEntry
    {
        public string Name { get; set; }
        public string Level { get; set; }              // E K D U B O
        public string What { get; set; }
        public string IfOff { get; set; }
    }

    // One removal record
    public class UndoEntry
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Source { get; set; }
        public string KeyName { get; set; }
        /// <summary>
        /// This holds the original registry data so the startup entry can be rewritten exactly when
        /// the user undoes a removal.
        /// </summary>
        public string Value { get; set; }              // registry value data to restore
        public string Method { get; set; }
        public string When { get; set; }
        /// <summary>
        /// This is true once the removal has been undone and the entry is enabled again.
        /// </summary>
        public bool Restored { get; set; }             // restored back to enabled
    }
}
