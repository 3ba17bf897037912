/*
 * Holds one row of table T_1: the OTP seed and counter settings together with the PC's policy,
 * type and names, keyed by RecordIndex. The property order follows the column list below.
 */
using System;

namespace  Torritix.SeltaRen.SecureDatabase
{
    public class PcRecord
    {
        // =================================================================================
        // Table : T_1
        // =================================================================================

        //  Columns:
        //  OTP_PWD       byte[]	    000
        //  OTP_STEP      TINYINT	    001
        //  OTP_COUNTER   INT		    002
        //  OTP_LEN       INT		    003
        //  PIN_POLICY    TINYINT	    004
        //  PROV_TYPE     TINYINT	    005
        //  PC_MODEL_NAME VARCHAR(1024)	006
        //  PC_NAME       VARCHAR(1024)	007
        //  REC_IDX       INT (Primary Key)


        public PcRecord()
        {
        }

        private byte[] _otpseedarray = new byte[20];
        public byte[] OtpSeedArray
        {
            get { return _otpseedarray; }
            set
            {
                // Copying into the existing buffer keeps the field at 20 bytes; shorter or longer
                // arrays leave the previous seed in place, and a null value throws on Length.
                if (value.Length == 20)
                {
                    Array.Copy(value, 0, this._otpseedarray, 0, value.Length);
                }
            }
        }

        /// <summary>
        /// The TINYINT columns OTP_STEP, PIN_POLICY and PROV_TYPE are held here as byte, bool and
        /// int respectively.
        /// </summary>
        public byte OtpStep { get; set; }
        public int OtpCounter { get; set; }
        public int OtpLen { get; set; }
        public bool PinPolicy { get; set; }
        public int ProvType { get; set; }
        public string PcModelName { get; set; }
        public string PCfriendlyName { get; set; }
        public int RecordIndex { get; set; }
    }
}
