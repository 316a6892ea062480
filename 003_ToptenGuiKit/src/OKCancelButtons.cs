/*
 * A horizontal or vertical group holding an OK and a Cancel button, ordered by platform: Cancel
 * comes before OK on macOS and after it elsewhere. Both buttons carry fixed Ids and the default
 * and cancel roles. OtherViews lets a caller place extra views next to the two buttons, replacing
 * any extras set earlier.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using Topten.GuiKit.Translation;

namespace Topten.GuiKit
{
    public class OKCancelButtons : LinearLayout
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="orientation">The orientation of the OK/Cancel buttons</param>
        public OKCancelButtons(Orientation orientation = Orientation.Horizontal)
            : base(orientation)
        {
            // Horizontally the group fills its parent's width and pushes its buttons to the bottom
            // end; vertically it wraps its content and sits top left.
            if (orientation == Orientation.Horizontal)
            {
                Width = AutoSize.FillParent;
                Height = AutoSize.WrapContent;
                Gravity = Gravity.BottomEnd;
            }
            else
            {
                Width = AutoSize.WrapContent;
                Height = AutoSize.WrapContent;
                Gravity = Gravity.TopLeft;
            }

            if (Environment.OSVersion.Platform == PlatformID.MacOSX)
            {
                Spacing = 12;
                InitSubViews = new View[]
                {
                            (CancelButton=new Button("Cancel".T())
                            {
                                Id="buttonCancel",
                                IsCancel = true
                            }),
                            (OKButton=new Button("OK".T())
                            {
                                Id="buttonOK",
                                IsDefault = true
                            }),

                };
            }
            else
            {
                Spacing = 5;
                InitSubViews = new View[]
                {
                            (OKButton=new Button("OK".T())
                            {
                                Id="buttonOK",
                                IsDefault = true
                            }),
                            (CancelButton=new Button("Cancel".T())
                            {
                                Id="buttonCancel",
                                IsCancel = true
                            }),
                };
            }
        }

        /// <summary>
        /// Gets th OK Button
        /// </summary>
        public Button OKButton { get; internal set; }

        /// <summary>
        /// Gets the Cancel Button
        /// </summary>
        public Button CancelButton { get; internal set; }

        /// <summary>
        /// Gets or sets some additional views to be placed to the left of the OK/Cancel buttons.
        /// </summary>
        public IEnumerable<View> OtherViews
        {
            // Every subview except the two buttons, evaluated lazily each time the property is
            // read.
            get => SubViews.Where(x => x != OKButton && x != CancelButton);
            set
            {
                // ToList takes a snapshot first, because removing views changes SubViews while the
                // lazy query would still be walking it.
                foreach (var i in OtherViews.ToList())
                {
                    i.RemoveFromSuperview();
                }

                // A null value only clears the existing extras.
                if (value == null)
                {
                    return;
                }

                // Horizontally the extras go in front of the buttons; vertically they go after
                // them. With OK and Cancel in place and two extras, vertical inserts at 2 and 3,
                // while horizontal inserts at 0 and 1, moving the buttons to 2 and 3.
                int pos = this.Orientation == Orientation.Vertical ? this.SubViews.Count : 0;
                foreach (var i in value)
                {
                    this.SubViews.Insert(pos++, i);
                }
            }
        }
    }
}
