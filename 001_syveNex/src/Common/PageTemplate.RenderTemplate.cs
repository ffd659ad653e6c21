using System.Text.RegularExpressions;

namespace Common
{
    using System;
    using System.Linq;
    using System.Web;
    using ServiceStack.Text;

    public abstract partial class PageTemplate
    {
        private static string Literal(int key)
        {
            return (string)BoxValue(key);
        }

        /// <summary>
        /// Rewrites custom tags in mainHtml by running the Patterns passes in a fixed order over
        /// one working string. isCompile records whether any pass that sets it found a match, and
        /// it decides how the result is wrapped. Nested fragments recurse through the
        /// GetTemplate with nest + 1.
        /// </summary>
        private static string RenderTemplate(int nest, object channelName, object pageSize, object sitePath, object tempPath, object skinName, object mainHtml)
        {
            string html = string.Empty, tabPageHtml = string.Empty;
            // Passes 1 and 14 leave this flag alone. Passes 14, 18 and 19 only read it, so they
            // must stay after every pass that can set it, or their output would not match the
            // final wrapping.
            bool isCompile = false;

            // These three substitutions run before any pattern is matched, so every pass sees the
            // rewritten text rather than the raw template.
            tabPageHtml = ((string)mainHtml).Replace(Literal(60702), Literal(88882));
            tabPageHtml = tabPageHtml.Replace(Literal(18206), Literal(88946));
            tabPageHtml = tabPageHtml.Replace(Literal(36198), Literal(114514));

            // Matches is taken from the string as it was when this loop began. String.Replace
            // swaps every copy of a matched tag at once, so a repeated tag is handled on its first
            // match and later Replace calls for it change nothing.
            foreach (Match per in Patterns[0].Matches(tabPageHtml))
            {
                isCompile = true;
                // A non-empty group 3 means the tag names its own source, so the fixed literal and
                // group 3 replace the page's tempPath and skinName.
                if (per.Groups[3].ToString() != string.Empty)
                {
                    // The nested output is wrapped in the same literal on both sides, which is
                    // also the literal appended to compiled output.
                    tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), Literal(42410) + GetTemplate((string)sitePath, Literal(114596), per.Groups[3].ToString(), per.Groups[4].ToString(), string.Empty, string.Empty, string.Empty, (string)channelName, (string)pageSize, nest + 1) + Literal(42410));
                    continue;
                }

                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), Literal(42410) + GetTemplate((string)sitePath, (string)tempPath, (string)skinName, per.Groups[4].ToString(), string.Empty, string.Empty, string.Empty, (string)channelName, (string)pageSize, nest + 1) + Literal(42410));
            }

            // Like pass 0, but it has its own fallback pair of literals. After each match it also
            // swaps a placeholder for tempPath + separator + skinName.
            foreach (Match per in Patterns[38].Matches(tabPageHtml))
            {
                isCompile = true;
                if (per.Groups[3].ToString() != string.Empty)
                {
                    tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), Literal(42410) + GetTemplate((string)sitePath, Literal(114596), per.Groups[3].ToString(), per.Groups[4].ToString(), string.Empty, string.Empty, string.Empty, (string)channelName, (string)pageSize, nest + 1) + Literal(42410));
                }
                else
                {
                    tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), Literal(42410) + GetTemplate((string)sitePath, Literal(1034), Literal(114618), per.Groups[4].ToString(), string.Empty, string.Empty, string.Empty, (string)channelName, (string)pageSize, nest + 1) + Literal(42410));
                }

                tabPageHtml = tabPageHtml.Replace(Literal(114634), string.Concat(tempPath, Literal(1128), skinName));
            }

            // This pass only formats a reference from sitePath, tempPath and skinName.
            // It does not set isCompile, so on its own it keeps the page on the plain path.
            foreach (Match per in Patterns[1].Matches(tabPageHtml))
            {
                if (per.Groups[3].ToString() != string.Empty)
                {
                    tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(114662), sitePath, Literal(114596), per.Groups[3].ToString()));
                    continue;
                }

                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(114662), sitePath, tempPath, skinName));
            }

            foreach (Match per in Patterns[3].Matches(tabPageHtml))
            {
                isCompile = true;
                // Group 1 goes back in after two literal swaps. The second swap undoes the
                // pre-pass substitution made with the same pair of literals.
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), per.Groups[1].ToString().Replace(Literal(112892), Literal(114686)).Replace(Literal(88946), Literal(18206)));
            }

            foreach (Match per in Patterns[4].Matches(tabPageHtml))
            {
                isCompile = true;
                // An empty group 3 selects the two-argument template. Otherwise the three-argument
                // template also takes group 3.
                if (per.Groups[3].ToString() == string.Empty)
                {
                    tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(114696), per.Groups[4], per.Groups[5]));
                    continue;
                }

                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(114870), per.Groups[3], per.Groups[4], per.Groups[5]));
            }

            foreach (Match per in Patterns[5].Matches(tabPageHtml))
            {
                isCompile = true;
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(115026), per.Groups[1], per.Groups[2], per.Groups[3]));
            }

            foreach (Match per in Patterns[6].Matches(tabPageHtml))
            {
                isCompile = true;
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(115092), per.Groups[1]));
            }

            foreach (Match per in Patterns[7].Matches(tabPageHtml))
            {
                isCompile = true;
                // Many passes below end with this same Replace, which reverses the pre-pass
                // substitution inside the generated code.
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), Literal(115128) + per.Groups[1].ToString().Replace(Literal(88946), Literal(18206)) + Literal(115146));
            }

            foreach (Match per in Patterns[8].Matches(tabPageHtml))
            {
                isCompile = true;
                // An empty group 1 gives a fixed replacement, and group 3 is ignored.
                if (per.Groups[1].ToString() == string.Empty)
                {
                    tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), Literal(115160));
                    continue;
                }

                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), Literal(115194) + per.Groups[3].ToString().Replace(Literal(88946), Literal(18206)) + Literal(115146));
            }

            foreach (Match per in Patterns[9].Matches(tabPageHtml))
            {
                isCompile = true;
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), Literal(115128) + per.Groups[1].ToString().Replace(Literal(88946), Literal(18206)) + Literal(115146));
            }

            foreach (Match per in Patterns[10].Matches(tabPageHtml))
            {
                isCompile = true;
                if (per.Groups[1].ToString() == string.Empty)
                {
                    tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), Literal(115160));
                    continue;
                }

                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), Literal(115194) + per.Groups[3].ToString().Replace(Literal(88946), Literal(18206)) + Literal(115146));
            }

            foreach (Match per in Patterns[11].Matches(tabPageHtml))
            {
                isCompile = true;
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), Literal(115230));
            }

            foreach (Match per in Patterns[12].Matches(tabPageHtml))
            {
                isCompile = true;
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), Literal(115268));
            }

            foreach (Match per in Patterns[13].Matches(tabPageHtml))
            {
                isCompile = true;
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), Literal(115296));
            }

            foreach (Match per in Patterns[15].Matches(tabPageHtml))
            {
                isCompile = true;
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(115318), per.Groups[2], per.Groups[3].ToString().Trim()));
            }

            foreach (Match per in Patterns[20].Matches(tabPageHtml))
            {
                isCompile = true;
                // Here the pre-pass literal is removed from group 3, not swapped back.
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(115424), per.Groups[2], per.Groups[3].ToString().Replace(Literal(88946), string.Empty)));
            }

            foreach (Match per in Patterns[21].Matches(tabPageHtml))
            {
                isCompile = true;
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Concat(Literal(115566), per.Groups[2], Literal(115600)));
            }

            // Pass 16 runs after 20 and 21, and 37 runs between 30 and 31. The numbers do not give
            // the order; keep the order as written, since an earlier rewrite can create or hide
            // text that a later pattern would match.
            foreach (Match per in Patterns[16].Matches(tabPageHtml))
            {
                isCompile = true;
                // The reverse swap applies to the whole formatted result, template text included,
                // not just to group 2.
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(115612), per.Groups[2]).Replace(Literal(88946), Literal(18206)));
            }

            foreach (Match per in Patterns[23].Matches(tabPageHtml))
            {
                isCompile = true;
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(115696), per.Groups[2]).Replace(Literal(88946), Literal(18206)));
            }

            foreach (Match per in Patterns[24].Matches(tabPageHtml))
            {
                isCompile = true;
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(115782), per.Groups[2]).Replace(Literal(88946), Literal(18206)));
            }

            foreach (Match per in Patterns[25].Matches(tabPageHtml))
            {
                isCompile = true;
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(115874), per.Groups[2]).Replace(Literal(88946), Literal(18206)));
            }

            foreach (Match per in Patterns[26].Matches(tabPageHtml))
            {
                isCompile = true;
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(115972), per.Groups[2]).Replace(Literal(88946), Literal(18206)));
            }

            foreach (Match per in Patterns[27].Matches(tabPageHtml))
            {
                isCompile = true;
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(116066), per.Groups[2]).Replace(Literal(88946), Literal(18206)));
            }

            foreach (Match per in Patterns[28].Matches(tabPageHtml))
            {
                isCompile = true;
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(116150), per.Groups[2]).Replace(Literal(88946), Literal(18206)));
            }

            foreach (Match per in Patterns[29].Matches(tabPageHtml))
            {
                isCompile = true;
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(116238), per.Groups[2]).Replace(Literal(88946), Literal(18206)));
            }

            foreach (Match per in Patterns[30].Matches(tabPageHtml))
            {
                isCompile = true;
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(116328), per.Groups[2]).Replace(Literal(88946), Literal(18206)));
            }

            foreach (Match per in Patterns[37].Matches(tabPageHtml))
            {
                isCompile = true;
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(116404), per.Groups[2]).Replace(Literal(88946), Literal(18206)));
            }

            foreach (Match per in Patterns[31].Matches(tabPageHtml))
            {
                isCompile = true;
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(116486), per.Groups[2]).Replace(Literal(88946), Literal(18206)));
            }

            foreach (Match per in Patterns[32].Matches(tabPageHtml))
            {
                isCompile = true;
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(116564), per.Groups[2]).Replace(Literal(88946), Literal(18206)));
            }

            foreach (Match per in Patterns[33].Matches(tabPageHtml))
            {
                isCompile = true;
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(116656), per.Groups[2]).Replace(Literal(88946), Literal(18206)));
            }

            foreach (Match per in Patterns[34].Matches(tabPageHtml))
            {
                isCompile = true;
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(116734), per.Groups[2]).Replace(Literal(88946), Literal(18206)));
            }

            foreach (Match per in Patterns[35].Matches(tabPageHtml))
            {
                isCompile = true;
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(116810), per.Groups[2]).Replace(Literal(88946), Literal(18206)));
            }

            foreach (Match per in Patterns[36].Matches(tabPageHtml))
            {
                isCompile = true;
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(116888), per.Groups[2]).Replace(Literal(88946), Literal(18206)));
            }

            foreach (Match per in Patterns[17].Matches(tabPageHtml))
            {
                isCompile = true;
                // An empty group 3 leaves path as the empty string, so the template still gets an
                // argument at index 0.
                string path = string.Empty;
                if (per.Groups[3].ToString() != string.Empty)
                {
                    path = per.Groups[3].ToString();
                }

                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(116970), path, per.Groups[4], per.Groups[5]).Replace(Literal(88946), Literal(18206)));
            }

            // Pass 22 sets isCompile, so it runs before pass 14 reads it.
            foreach (Match per in Patterns[22].Matches(tabPageHtml))
            {
                isCompile = true;
                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(117130), per.Groups[1], per.Groups[2]).Replace(Literal(88946), Literal(18206)));
            }

            foreach (Match per in Patterns[14].Matches(tabPageHtml))
            {
                // This reads isCompile as it stands now, so it depends on every pass above having
                // run.
                if (isCompile)
                {
                    tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Concat(Literal(117008), per.Groups[2], Literal(117052)));
                    continue;
                }

                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(117060), per.Groups[2]));
            }

            foreach (Match per in Patterns[18].Matches(tabPageHtml))
            {
                if (isCompile)
                {
                    // Group 3 takes one of three forms: a numeric value, one fixed keyword, or
                    // anything else. The plain branch below makes the same three-way split with
                    // its own templates.
                    if (IsNumericText(per.Groups[3].ToString()))
                    {
                        tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Concat(new object[] { Literal(117224), per.Groups[2], Literal(34702), per.Groups[3], Literal(117264) }));
                    }
                    else if (per.Groups[3].ToString() == Literal(117272))
                    {
                        tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Concat(per.Groups[2], Literal(117282)));
                    }
                    else
                    {
                        tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Concat(new object[] { Literal(117224), per.Groups[2], Literal(117306), per.Groups[3], Literal(117314) }));
                    }

                    continue;
                }

                if (IsNumericText(per.Groups[3].ToString()))
                {
                    tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(117324), per.Groups[2], per.Groups[3]));
                }
                else if (per.Groups[3].ToString() == Literal(117272))
                {
                    tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(117398), per.Groups[2]));
                }
                else
                {
                    tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(117466), per.Groups[2], per.Groups[3]));
                }
            }

            foreach (Match per in Patterns[19].Matches(tabPageHtml))
            {
                if (isCompile)
                {
                    // On compiled output, the tag is replaced by its bare group 2 content without
                    // trimming. On plain output, group 2 is trimmed and formatted.
                    tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), per.Groups[2].ToString());
                    continue;
                }

                tabPageHtml = tabPageHtml.Replace(per.Groups[0].ToString(), string.Format(Literal(117544), per.Groups[2].ToString().Trim()));
            }

            // Compiled output gets only the trailing literal and skips the empty check and the
            // plain wrapper.
            if (isCompile)
            {
                html = tabPageHtml + Literal(42410);
                return html;
            }

            // A plain page that is blank or whitespace-only returns the empty string rather than
            // an empty wrapper.
            if (tabPageHtml.Trim() == string.Empty)
            {
                return html;
            }

            // The wrapper is added first, and the two swaps after it run over the whole wrapped
            // string, wrapper text included. Reordering them would change which text gets
            // rewritten.
            html = Literal(117708) + tabPageHtml.Replace(Literal(112976), Literal(117766)) + Literal(117778);
            html = html.Replace(Literal(117788), Literal(117810));
            html = html.Replace(Literal(117824), Literal(117854));
            return html;
        }
    }
}
