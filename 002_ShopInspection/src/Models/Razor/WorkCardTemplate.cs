using ShopInspection.Models.InspectionItems;

using System;

namespace ShopInspection.Models.Razor
{
    [System.CodeDom.Compiler.GeneratedCode("RazorTemplatePreprocessor", "2.6.0.0")]
    public class WorkCardTemplate : WorkCardTemplateBase
    {
        private const string Styles =
            "<html>\n\n<head>\n    <style>\n" +
            "        .header-image {\n            height: 90px;\n            margin: 0px 8px 0px 8px;\n        }\n\n" +
            "        .first-col {\n            grid-column: 1;\n        }\n\n" +
            "        .second-col {\n            grid-column: 2;\n        }\n\n" +
            "        .third-col {\n            grid-column: 3;\n        }\n\n" +
            "        .back-page-image {\n            height: 10in;\n        }\n\n" +
            "        .text {\n            color: black;\n        }\n\n" +
            "        .small-text {\n            font-size: 8px;\n        }\r\n\r\n" +
            "        .smallish-text {\r\n            font-size: 10px;\r\n        }\r\n\r\n" +
            "        .medium-small-text {\r\n            font-size: 12px;\r\n        }\r\n\r\n" +
            "        .center-text {\r\n            text-align: center;\r\n        }\n\n" +
            "        .grid-container {\n            display: grid;\n            grid-column-gap: 16px;\n            row-gap: 0px;\n            padding: 0px;\n        }\n\n" +
            "        .grid-2-cols {\n            grid-template-columns: 50% 50%;\n        }\r\n\r\n" +
            "        .grid-2-cols-uneven {\r\n            grid-template-columns: 30% 70%;\r\n        }\n\n" +
            "        .grid-3-cols {\n            grid-template-columns: 33% 33% 33%;\n        }\n\n" +
            "        .grid-item {\n            border-bottom: 1px solid rgba(0, 0, 0);\n            padding: 0px;\n            font-size: smaller;\n        }\n\n" +
            "        .bottom-border {\n            border-bottom: 1px solid rgba(0, 0, 0);\n        }\n\n" +
            "        .container {\n            display: flex;\n            justify-content: center;\n        }\n\n" +
            "        .table-item {\n            width: 35px;\n            height: 15px;\n        }\n\n" +
            "        .border {\n            border: 1px solid #333;\n        }\n" +
            "    </style>\n</head>\n\n\n";

        private const string SpacerStyle =
            " style=\"height: 34px; width: 60px; margin:4px;text-align: center;\n                                        vertical-align: middle;\n                                        line-height: 17px;\"";

        private const string ColumnStyle =
            " style=\"float: left; display: flex;\n            align-items:center;\"";

        private const string TrailerAxleStyle =
            " style=\"float: left; display: flex;\n        align-items:center;\"";

        private const string TruckSpareStyle =
            " style=\"border: 1px solid #000;height: 60px; width: 34px; margin:4px;text-align: center;\n                                        vertical-align: middle;\n                                        line-height: 17px;\"";

        private const string TruckTireStyle =
            " style=\"border: 1px solid #000;height: 34px; width: 60px; margin:4px;text-align: center;\n                                        vertical-align: middle;\n                                        line-height: 17px;\"";

        private const string TrailerSpareStyle =
            " style=\"border: 1px solid #000;height: 60px; width: 34px; margin:8px;text-align: center;\n                            vertical-align: middle;\n                            line-height: 17px;\"";

        private const string TrailerTireStyle =
            " style=\"border: 1px solid #000;height: 34px; width: 60px; margin:8px;text-align: center;\n                            vertical-align: middle;\n                            line-height: 17px;\"";

        private const string DryLabelStyle =
            " style=\"height: 34px; width: 60px; padding-top: 32px; margin: 4px; text-align: center; vertical-align: middle; line-height: 17px;\"";

        private const string ReeferLabelStyle =
            " style=\"height: 34px; width: 60px;padding-top:32px; margin:4px;text-align: center;\n                                        vertical-align: middle;\n                                        line-height: 17px;\"";

        private const string InspectionTableStart =
            "            <div class=\"container\">\n                <table>\n                    <tbody>\n" +
            "                        <tr>\n" +
            "                            <td>\n                                <p class=\"text\">Good?</p>\n                            </td>\n" +
            "                            <td>\n                                <p class=\"text\">Fixed?</p>\n                            </td>\n" +
            "                        </tr>\n";

        private const string InspectionTableEnd =
            "                    </tbody>\n                </table>\n            </div>\n";

        private const string CheckMark = "&#x2713;";
        private const string CrossMark = "X";

        public WorkCardsModel Model { get; set; }

        public override void Execute()
        {
            WriteLiteral(Styles);

            if (Model.Truck != null)
            {
                WriteTruck();
            }

            foreach (DryTrailerWC trailer in Model.DryTrailers)
            {
                WriteDryTrailer(trailer);
            }

            foreach (ReeferTrailerWC trailer in Model.ReeferTrailers)
            {
                WriteReeferTrailer(trailer);
            }

            WriteLiteral("</html>\n");
        }

        private void WriteTruck()
        {
            WriteLiteral("<div class=\"container\">\n\n    <div>\n        <h3 class=\"text\" style=\"padding-top: 20px;\">Date: ");
            Write(Model.Date);
            WriteLiteral("</h3>\n");
            if (Model.Truck.SecurityCode != "")
            {
                WriteLiteral("            <h3 class=\"text\">Security Code<br>");
                Write(Model.Truck.SecurityCode);
                WriteLiteral("</h3>\n");
            }
            WriteLiteral("    </div>\n    <div>\n        <img class=\"header-image second-col\"");
            WriteImageSource(Model.HeaderImagebase64);
            WriteLiteral(">\n        <h2 class=\"text center-text\">REQUEST FOR TRUCK MAINTENANCE</h2>\n    </div>\n" +
                         "    <div>\n        <h3 style=\"color: transparent; padding-top: 20px;\">Date: ");
            Write(Model.Date);
            WriteLiteral("</h3>\n        <h3 style=\"margin-left: 32px;\" class=\"text\">Unit #:<br>");
            Write(Model.Truck.UnitNumber);
            WriteLiteral("</h3>\n    </div>\n\n</div>\n");

            WriteLiteral("    <div class=\"grid-container grid-3-cols\">\n");
            foreach (InformationItem item in Model.Truck.InformationItems)
            {
                WriteInformationItem(item, "            ", " class=\"text small-text grid-item\"");
            }
            WriteLiteral("    </div>\n");

            WriteLiteral("    <div class=\"grid-container grid-2-cols\">\n        <div class=\"grid-container grid-2-cols\">\n");
            WriteLiteral(InspectionTableStart);
            foreach (ShopInspection.Models.InspectionItems.InspectionItem item in Model.Truck.InspectionItems)
            {
                WriteFirstHalfRow(item);
            }
            WriteLiteral(InspectionTableEnd);
            WriteLiteral(InspectionTableStart);
            foreach (ShopInspection.Models.InspectionItems.InspectionItem item in Model.Truck.InspectionItemsSecondHalf)
            {
                WriteSecondHalfRow(item);
            }
            WriteLiteral(InspectionTableEnd);
            WriteLiteral("        </div>\n");

            WriteLiteral("        <div>\n            <h3 class=\"text center-text\">TRUCK TIRES 110 PSI</h3>\n" +
                         "            <div class=\"container\">\n" +
                         "                <div" + ColumnStyle + ">\n                    <div>\n" +
                         "                        <div class=\"container\"" + SpacerStyle + ">\n                        </div>\n" +
                         "                        <div class=\"container\"" + SpacerStyle + ">\n                        </div>\n" +
                         "                        <div class=\"container\"" + SpacerStyle + ">\n                        </div>\n" +
                         "                        <div class=\"container\" style=\"height: 34px; width: 60px; padding-top: 16px; margin: 4px; text-align: center; vertical-align: middle; line-height: 17px;\">\n" +
                         "                            LF &#8674;\n                        </div>\n" +
                         "                    </div>\n                </div>\n");
            foreach (Axle axle in Model.Truck.Axles)
            {
                WriteLiteral("                    <div" + ColumnStyle + ">\n                        <div>\n");
                foreach (TireWC tire in axle.Tires)
                {
                    WriteTruckTire(tire);
                }
                WriteLiteral("                        </div>\n                    </div>\n");
            }
            WriteLiteral("                <div" + ColumnStyle + ">\n                    <div>\n" +
                         "                        <div class=\"container\"" + SpacerStyle + ">\n                        </div>\n" +
                         "                    </div>\n                </div>\n" +
                         "            </div>\n        </div>\n    </div>\n");

            WriteLiteral("    <div>\n        <h3 class=\"text center-text\">Description of Problem - Truck</h3>\n" +
                         "        <p class=\"text center-text\" style=\"border: 1px solid rgba(0, 0, 0);\">");
            Write(Model.Truck.Description);
            WriteLiteral("</p>\n    </div>\n");

            WriteLiteral("    <div style=\"break-after:page\">\n        <h3 class=\"text center-text\">Additional Issues - Truck</h3>\n\n" +
                         "        <div class=\"grid-container grid-2-cols\">\n");
            foreach (ShopInspection.Models.InspectionItems.InspectionAdditionalItem issue in Model.Truck.AdditionalIssues)
            {
                WriteAdditionalIssue(issue);
            }
            WriteLiteral("\n        </div>\n    </div>\n");

            WriteBackPage(Model.TruckBackPageBase64);
        }

        private void WriteDryTrailer(DryTrailerWC trailer)
        {
            WriteTrailerHeader(trailer.UnitNumber, "");
            WriteLiteral("    <h2 class=\"text center-text\">REQUEST FOR DRY TRAILER MAINTENANCE</h2>\n");

            WriteLiteral("    <div class=\"grid-container grid-2-cols\">\n");
            foreach (InformationItem item in trailer.InformationItems)
            {
                if (trailer.InformationItems.IndexOf(item) % 2 == 0)
                {
                    WriteInformationItem(item, "                ", " class=\"text grid-item\"");
                }
                else
                {
                    WriteInformationItem(item, "                ", " class=\"text grid-item\" style=\"margin-right: 4px\"");
                }
            }
            WriteLiteral("    </div>\n");

            WriteTrailerTiresStart(DryLabelStyle);
            foreach (Axle axle in trailer.Axles)
            {
                WriteLiteral("            <div" + TrailerAxleStyle + ">\n                <div>\n");
                foreach (TireWC tire in axle.Tires)
                {
                    WriteTrailerTire(tire);
                }
                WriteLiteral("                </div>\n            </div>\n");
            }
            WriteTrailerTiresEnd();

            WriteTrailerDescription(trailer.Description);
            foreach (ShopInspection.Models.InspectionItems.InspectionAdditionalItem issue in trailer.AdditionalIssues)
            {
                WriteAdditionalIssue(issue);
            }
            WriteLiteral("\n        </div>\n\n    </div>\n");

            WriteBackPage(Model.DryBackPageBase64);
        }

        private void WriteReeferTrailer(ReeferTrailerWC trailer)
        {
            WriteTrailerHeader(trailer.UnitNumber, "    ");
            WriteLiteral("    <h2 class=\"text center-text\">REQUEST FOR REEFER TRAILER MAINTENANCE</h2>\n");

            WriteLiteral("    <div class=\"grid-container grid-2-cols\">\n");
            foreach (InformationItem item in trailer.InformationItems)
            {
                WriteInformationItem(item, "            ", " class=\"text grid-item\"");
            }
            WriteLiteral("    </div>\n");

            WriteTrailerTiresStart(ReeferLabelStyle);
            foreach (Axle axle in trailer.Axles)
            {
                WriteLiteral("            <div" + TrailerAxleStyle + ">\n                <div>\n");
                foreach (TireWC tire in axle.Tires)
                {
                    WriteTrailerTire(tire);
                }
                WriteLiteral("                </div>\n            </div>\n");
            }
            WriteTrailerTiresEnd();

            WriteTrailerDescription(trailer.Description);
            foreach (ShopInspection.Models.InspectionItems.InspectionAdditionalItem issue in trailer.AdditionalIssues)
            {
                WriteAdditionalIssue(issue);
            }
            WriteLiteral("\n        </div>\n\n    </div>\n");

            WriteBackPage(Model.ReeferBackPageBase64);
        }

        private void WriteTrailerHeader(object unitNumber, string indent)
        {
            WriteLiteral(indent + "<div class=\"container\">\n\n" +
                         indent + "    <h3 class=\"text\" style=\"padding-top: 56px;\">Date: ");
            Write(Model.Date);
            WriteLiteral("</h3>\n\n" + indent + "    <img class=\"header-image\"");
            WriteImageSource(Model.HeaderImagebase64);
            WriteLiteral(">\n\n" + indent + "    <h3 style=\"padding-top: 30px; margin-left: 8px;\">Trailer #:<br>");
            Write(unitNumber);
            WriteLiteral("</h3>\n" + indent + "</div>\n");
        }

        private void WriteTrailerTiresStart(string labelStyle)
        {
            WriteLiteral("    <h3 class=\"text center-text\">TRAILER TIRES 100 PSI</h3>\n" +
                         "    <div class=\"container\">\n" +
                         "        <div" + ColumnStyle + ">\n            <div>\n" +
                         "                <div class=\"container\"" + SpacerStyle + ">\n                </div>\n" +
                         "                <div class=\"container\"" + SpacerStyle + ">\n                </div>\n" +
                         "                <div class=\"container\"" + SpacerStyle + ">\n                </div>\n" +
                         "                <div class=\"container\"" + labelStyle + ">\n" +
                         "                    LFO &#8674;\n                </div>\n" +
                         "            </div>\n        </div>\n");
        }

        private void WriteTrailerTiresEnd()
        {
            WriteLiteral("        <div" + ColumnStyle + ">\n            <div>\n" +
                         "                <div class=\"container\"" + SpacerStyle + ">\n                </div>\n" +
                         "            </div>\n        </div>\n    </div>\n");
        }

        private void WriteTrailerDescription(object description)
        {
            WriteLiteral("    <div>\n        <h3 class=\"text center-text\">Description of Problem - Trailer</h3>\n" +
                         "        <p class=\"text\" style=\"border: 1px solid rgba(0, 0, 0);padding:16px 16px\">");
            Write(description);
            WriteLiteral("</p>\n    </div>\n");
            WriteLiteral("    <div style=\"break-after:page\">\n        <h3 class=\"text center-text\">Additional Issues - Trailer</h3>\n\n" +
                         "        <div class=\"grid-container grid-2-cols\">\n");
        }

        private void WriteInformationItem(InformationItem item, string indent, string attributes)
        {
            WriteLiteral(indent + "<p" + attributes + ">\n" + indent + "    ");
            Write(item.Label);
            WriteLiteral(": ");
            Write(item.Value);
            WriteLiteral("\n" + indent + "</p>\n");
        }

        private void WriteFirstHalfRow(ShopInspection.Models.InspectionItems.InspectionItem item)
        {
            const string markIndent = "                                        ";

            WriteLiteral("                            <tr>\n                                <td class=\"border\">\n");
            WriteMarkCell(markIndent, GoodMark(item), markIndent + "    ");
            WriteLiteral("                                </td>\n                                <td class=\"border\">\n");
            WriteMarkCell(markIndent, FixedMark(item), "");
            WriteLiteral("                                </td>\n                                <td>\n" +
                         "                                    <div class=\"text small-text\" style=\"margin-left: 8px;\">");
            Write(item.Label);
            WriteLiteral("</div>\n                                </td>\n                            </tr>\n");
        }

        private void WriteSecondHalfRow(ShopInspection.Models.InspectionItems.InspectionItem item)
        {
            const string markIndent = "                                    ";

            WriteLiteral("                        <tr>\n                            <td class=\"border\">\n");
            WriteMarkCell(markIndent, GoodMark(item), "");
            WriteLiteral("                            </td>\n                            <td class=\"border\">\n");
            WriteMarkCell(markIndent, FixedMark(item), "");
            WriteLiteral("                            </td>\n                            <td><p class=\"text small-text\" style=\"margin-left: 8px;\">");
            Write(item.Label);
            WriteLiteral("</p></td>\n                        </tr>\n");
        }

        private static string GoodMark(ShopInspection.Models.InspectionItems.InspectionItem item)
        {
            if (item.IsGood == true)
            {
                return CheckMark;
            }
            if (item.IsGood == false)
            {
                return CrossMark;
            }
            return null;
        }

        private static string FixedMark(ShopInspection.Models.InspectionItems.InspectionItem item)
        {
            if (item.IsGood != false)
            {
                return null;
            }
            return item.IsFixed ? CheckMark : CrossMark;
        }

        private void WriteMarkCell(string indent, string mark, string blankLine)
        {
            string content = mark == null ? blankLine : indent + "    " + mark;
            WriteLiteral(indent + "<div class=\"text container table-item\">\n" + content + "\n" + indent + "</div>\n");
        }

        private void WriteTruckTire(TireWC tire)
        {
            if (tire.WP == "LF")
            {
                WriteLiteral("                                    <div class=\"container\"" + SpacerStyle + ">\n                                    </div>\n");
                WriteLiteral("                                    <div class=\"container\"" + SpacerStyle + ">\n                                    </div>\n");
            }

            if (tire.WP == "SPARE" || tire.WP == "SP")
            {
                WriteLiteral("                                    <div class=\"container medium-small-text\"" + TruckSpareStyle + ">\n                                        PSI: ");
            }
            else
            {
                WriteLiteral("                                    <div class=\"container\"" + TruckTireStyle + ">\n                                        PSI: ");
            }
            Write(tire.Psi);
            WriteLiteral("<br>TD: ");
            Write(tire.TreadDepth);
            WriteLiteral("\n                                    </div>\n");
        }

        private void WriteTrailerTire(TireWC tire)
        {
            if (tire.WP == "SP" || tire.WP == "SPARE")
            {
                WriteLiteral("                            <div class=\"container medium-small-text\"" + TrailerSpareStyle + ">PSI: ");
            }
            else
            {
                WriteLiteral("                            <div class=\"container\"" + TrailerTireStyle + ">PSI: ");
            }
            Write(tire.Psi);
            WriteLiteral("<br>TD: ");
            Write(tire.TreadDepth);
            WriteLiteral("</div>\n");
        }

        private void WriteAdditionalIssue(ShopInspection.Models.InspectionItems.InspectionAdditionalItem issue)
        {
            WriteLiteral("                <div class=\"grid-2-cols-uneven bottom-border\">\n" +
                         "                    <div class=\"center-text smallish-text\" style=\"margin-top:3px;\">Component Code: ");
            Write(issue.AssemblyCode);
            WriteLiteral("</div>\n                    <div class=\"center-text smallish-text\" style=\"margin-bottom:3px;\"> Comments: ");
            Write(issue.Comments);
            WriteLiteral(" </div>\n                </div>\n");
        }

        private void WriteBackPage(object image)
        {
            WriteLiteral("    <div class=\"container\" style=\"break-after:page\">\n        <img class=\"back-page-image\"");
            WriteImageSource(image);
            WriteLiteral(">\n    </div>\n");
        }

        private void WriteImageSource(object image)
        {
            WriteAttribute("src", " src=\"", "\"", new Tuple<string, object, bool>[] { Tuple.Create<string, object, bool>("", image, false) });
        }
    }
}
