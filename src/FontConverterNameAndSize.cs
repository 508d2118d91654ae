using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace TextAnalysisTool.NET
{

    class FontConverterNameAndSize : FontConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, System.Attribute[] attributes)
        {
            PropertyDescriptorCollection PropColl = base.GetProperties(context, value, attributes);
            List<PropertyDescriptor> Props = new System.Collections.Generic.List<PropertyDescriptor>();

            foreach (PropertyDescriptor Prop in PropColl)
            {
                // Names match case-sensitively; every property other than Name and Size is
                // collected for removal, leaving only those two.
                if ((Prop.Name != "Name") && ((Prop.Name != "Size")))
                {
                    Props.Add(Prop);
                }
            }

            // Removal happens in a second pass so the collection is not changed while it is being
            // enumerated.
            foreach (PropertyDescriptor Prop in Props)
            {
                PropColl.Remove(Prop);
            }

            return PropColl;
        }
    }
}
