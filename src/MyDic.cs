/*
 * Wraps a CRef and reports it valid when its class ID is anything other than siUnknownID.
 */
using XSI;

namespace polygon_planar_filler
{
    public partial class MyDic
    {
        private CRef m_ref;

        public MyDic(CRef reference)
        {
            m_ref = reference;
        }

        public bool IsValid()
        {
            return m_ref.GetClassID() != siClassID.siUnknownID;
        }
    }
}
