namespace Custom.CalriNo
{
    /// <summary>
    /// A printer's full status: the flags of PrinterStatusStruct and the raw 4-byte status word.
    /// </summary>
    public class PrinterStatus
    {
        private readonly uint fullStatus;

        internal PrinterStatus(LibraryCStruct.PrinterStatusStruct statusStruct, uint fullStatus)
        {
            this.fullStatus = fullStatus;
            StsNOPAPER = GenericFunctions.UInt32ToBool(statusStruct.bNOPAPER);
            StsNEARENDPAP = GenericFunctions.UInt32ToBool(statusStruct.bNEARENDPAP);
            StsNOCOVER = GenericFunctions.UInt32ToBool(statusStruct.bNOCOVER);
            StsPAPERJAM = GenericFunctions.UInt32ToBool(statusStruct.bPAPERJAM);
            StsOVERTEMP = GenericFunctions.UInt32ToBool(statusStruct.bOVERTEMP);
        }

        public bool StsNOPAPER { get; }
        public bool StsNEARENDPAP { get; }
        public bool StsNOCOVER { get; }
        public bool StsPAPERJAM { get; }
        public bool StsOVERTEMP { get; }

        public override string ToString()
        {
            string rets = "";
            rets += "<FullStatus>:" + String.Format("{0:X8}", fullStatus);
            rets += "<StsNOPAPER>:" + StsNOPAPER.ToString();
            rets += "<StsNEARENDPAP>:" + StsNEARENDPAP.ToString();
            rets += "<StsNOCOVER>:" + StsNOCOVER.ToString();
            rets += "<StsPAPERJAM>:" + StsPAPERJAM.ToString();
            rets += "<StsOVERTEMP>:" + StsOVERTEMP.ToString();
            return rets;
        }
    }
}
