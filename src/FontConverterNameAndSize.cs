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
                // Names match case-sensitively; only Name and Size are kept. A new collection is
                // returned, as the base one may be read-only (it is under Mono).
                if ((Prop.Name == "Name") || ((Prop.Name == "Size")))
                {
                    Props.Add(Prop);
                }
            }

            return new PropertyDescriptorCollection(Props.ToArray());
        }
    }
}
