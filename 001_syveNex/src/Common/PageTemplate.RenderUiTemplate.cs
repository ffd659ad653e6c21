/*
 * Renders a UI template string by running a fixed sequence of regex passes over the text, where
 * each pass collects every match of one entry in Patterns and swaps that match's whole text for
 * built output. Some passes render sub-templates through GetTemplate_ui or GetTemplate at nest +
 * 1. Most passes set a shared matched flag, and that flag decides how the later passes and the
 * final return format their output. CollectMatches, GroupOf and ReplaceGroup are the helpers
 * behind every pass, so their behaviour applies to all of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Common
{
    public abstract partial class PageTemplate
    {
        /// <summary>
        /// Transforms source in place through the pattern passes and returns the rewritten text.
        /// The pass order matters because each pass reads the text that the earlier passes
        /// produced. Every nested template call receives nest + 1.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string RenderUiTemplate(int nest, object channelName, object pageSize, object sitePath, object tempPath, object skinName, object source)
        {
            // Stays empty unless nothing matched and the text is not blank; the early return below
            // hands back this empty value.
            string result = "";
            string text = string.Empty;
            bool matched;

            // Three fixed text substitutions run before any pattern, so the patterns see the
            // substituted form. Several later passes undo the second one inside their captured
            // groups by swapping BoxValue(88946) back to BoxValue(18206).
            text = (string)ReplaceText(source, BoxValue(60702), BoxValue(88882));
            text = (string)ReplaceText(text, BoxValue(18206), BoxValue(88946));
            text = (string)ReplaceText(text, BoxValue(36198), BoxValue(114514));
            // Set to true by most passes. The passes for Patterns[1], [14], [18] and [19] never
            // set it, and the last three of those only read it.
            matched = false;

            foreach (Match match in CollectMatches(Patterns[0], text))
            {
                matched = true;
                // A non-empty group 3 overrides tempPath and skinName with a fixed value and
                // group 3. Each nested call passes nest + 1.
                if (IsNotEqualText(GroupOf(match, 3).ToString(), string.Empty))
                    text = ReplaceGroup(text, match, ConcatThree(BoxValue(42410), GetTemplate_ui((string)sitePath, (string)BoxValue(114596), GroupOf(match, 3).ToString(), GroupOf(match, 4).ToString(), string.Empty, string.Empty, string.Empty, (string)channelName, (string)pageSize, nest + 1), BoxValue(42410)));
                else
                    text = ReplaceGroup(text, match, ConcatThree(BoxValue(42410), GetTemplate_ui((string)sitePath, (string)tempPath, (string)skinName, GroupOf(match, 4).ToString(), string.Empty, string.Empty, string.Empty, (string)channelName, (string)pageSize, nest + 1), BoxValue(42410)));
            }

            // Unlike the loop above, this one calls GetTemplate instead of GetTemplate_ui. After
            // each match it also replaces a fixed marker in the whole text with tempPath and
            // skinName joined.
            foreach (Match match in CollectMatches(Patterns[38], text))
            {
                // Each nested result is wrapped on both sides with BoxValue(42410), the same value
                // appended at the end when matched is true.
                matched = true;
                // When group 3 is empty, fixed values take the place of tempPath and skinName,
                // unlike the Patterns[0] pass, which falls back to the caller's own tempPath and
                // skinName.
                if (IsNotEqualText(GroupOf(match, 3).ToString(), string.Empty))
                    text = ReplaceGroup(text, match, ConcatThree(BoxValue(42410), GetTemplate((string)sitePath, (string)BoxValue(114596), GroupOf(match, 3).ToString(), GroupOf(match, 4).ToString(), string.Empty, string.Empty, string.Empty, (string)channelName, (string)pageSize, nest + 1), BoxValue(42410)));
                else
                    text = ReplaceGroup(text, match, ConcatThree(BoxValue(42410), GetTemplate((string)sitePath, (string)BoxValue(1034), (string)BoxValue(114618), GroupOf(match, 4).ToString(), string.Empty, string.Empty, string.Empty, (string)channelName, (string)pageSize, nest + 1), BoxValue(42410)));
                // This replacement runs inside the loop, so it runs once per match over the whole
                // text and not only over the matched part.
                text = (string)ReplaceText(text, BoxValue(114634), ConcatThree(tempPath, BoxValue(1128), skinName));
            }

            // This pass formats a reference to a site path but does not set matched, so a text
            // whose only hits are here still gets the unmatched output at the end.
            foreach (Match match in CollectMatches(Patterns[1], text))
            {
                if (IsNotEqualText(GroupOf(match, 3).ToString(), string.Empty))
                    text = ReplaceGroup(text, match, FormatTemplateArgs(BoxValue(114662), sitePath, BoxValue(114596), GroupOf(match, 3).ToString()));
                else
                    text = ReplaceGroup(text, match, FormatTemplateArgs(BoxValue(114662), sitePath, tempPath, skinName));
            }

            foreach (Match match in CollectMatches(Patterns[3], text))
            {
                matched = true;
                // Inside group 1 the first swap is applied, and then BoxValue(88946) is turned
                // back into BoxValue(18206), which reverses the second initial substitution for
                // this captured text.
                text = ReplaceGroup(text, match, ReplaceText(ReplaceText(GroupOf(match, 1).ToString(), BoxValue(112892), BoxValue(114686)), BoxValue(88946), BoxValue(18206)));
            }

            foreach (Match match in CollectMatches(Patterns[4], text))
            {
                matched = true;
                // The choice of template depends on group 3. An empty group 3 gives a two-argument
                // template from groups 4 and 5; otherwise a three-argument template uses groups 3,
                // 4 and 5.
                if (IsEqualText(GroupOf(match, 3).ToString(), ""))
                    text = ReplaceGroup(text, match, FormatTemplate(BoxValue(114696), GroupOf(match, 4), GroupOf(match, 5)));
                else
                    text = ReplaceGroup(text, match, FormatTemplateArgs(BoxValue(114870), GroupOf(match, 3), GroupOf(match, 4), GroupOf(match, 5)));
            }

            foreach (Match match in CollectMatches(Patterns[5], text))
            {
                matched = true;
                text = ReplaceGroup(text, match, FormatTemplateArgs(BoxValue(115026), GroupOf(match, 1), GroupOf(match, 2), GroupOf(match, 3)));
            }

            foreach (Match match in CollectMatches(Patterns[6], text))
            {
                matched = true;
                text = ReplaceGroup(text, match, FormatOneArg(BoxValue(115092), GroupOf(match, 1)));
            }

            foreach (Match match in CollectMatches(Patterns[7], text))
            {
                matched = true;
                text = ReplaceGroup(text, match, ConcatThree(BoxValue(115128), ReplaceText(GroupOf(match, 1).ToString(), BoxValue(88946), BoxValue(18206)), BoxValue(115146)));
            }

            foreach (Match match in CollectMatches(Patterns[8], text))
            {
                matched = true;
                // An empty group 1 yields a fixed replacement, and group 3 is ignored. Otherwise
                // group 3, with the second initial substitution reversed, is placed between fixed
                // text.
                if (IsEqualText(GroupOf(match, 1).ToString(), string.Empty))
                    text = ReplaceGroup(text, match, BoxValue(115160));
                else
                    text = ReplaceGroup(text, match, ConcatThree(BoxValue(115194), ReplaceText(GroupOf(match, 3).ToString(), BoxValue(88946), BoxValue(18206)), BoxValue(115146)));
            }

            foreach (Match match in CollectMatches(Patterns[9], text))
            {
                matched = true;
                text = ReplaceGroup(text, match, ConcatThree(BoxValue(115128), ReplaceText(GroupOf(match, 1).ToString(), BoxValue(88946), BoxValue(18206)), BoxValue(115146)));
            }

            foreach (Match match in CollectMatches(Patterns[10], text))
            {
                matched = true;
                if (IsEqualText(GroupOf(match, 1).ToString(), string.Empty))
                    text = ReplaceGroup(text, match, BoxValue(115160));
                else
                    text = ReplaceGroup(text, match, ConcatThree(BoxValue(115194), ReplaceText(GroupOf(match, 3).ToString(), BoxValue(88946), BoxValue(18206)), BoxValue(115146)));
            }

            foreach (Match match in CollectMatches(Patterns[11], text))
            {
                matched = true;
                text = ReplaceGroup(text, match, BoxValue(115230));
            }

            foreach (Match match in CollectMatches(Patterns[12], text))
            {
                matched = true;
                text = ReplaceGroup(text, match, BoxValue(115268));
            }

            foreach (Match match in CollectMatches(Patterns[13], text))
            {
                matched = true;
                text = ReplaceGroup(text, match, BoxValue(115296));
            }

            foreach (Match match in CollectMatches(Patterns[15], text))
            {
                matched = true;
                text = ReplaceGroup(text, match, FormatTemplate(BoxValue(115318), GroupOf(match, 2), TrimText(GroupOf(match, 3).ToString())));
            }

            foreach (Match match in CollectMatches(Patterns[20], text))
            {
                matched = true;
                // Unlike most passes, BoxValue(88946) is removed from group 3 here instead of
                // being swapped back.
                text = ReplaceGroup(text, match, FormatTemplate(BoxValue(115424), GroupOf(match, 2), ReplaceText(GroupOf(match, 3).ToString(), BoxValue(88946), string.Empty)));
            }

            foreach (Match match in CollectMatches(Patterns[21], text))
            {
                matched = true;
                text = ReplaceGroup(text, match, JoinThreeValues(BoxValue(115566), GroupOf(match, 2), BoxValue(115600)));
            }

            // patternIndexes and templateIds are parallel arrays of 15 entries each, with element
            // i of one paired to element i of the other. For example, index 1 applies Patterns[23]
            // with template BoxValue(115696). Adding an entry to one array without the other
            // breaks the pairing, and if templateIds is shorter the loop throws
            // IndexOutOfRangeException.
            int[] patternIndexes = { 16, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36 };
            int[] templateIds = { 115612, 115696, 115782, 115874, 115972, 116066, 116150, 116238, 116328, 116486, 116564, 116656, 116734, 116810, 116888 };
            for (int index = 0; index < patternIndexes.Length; index++)
            {
                foreach (Match match in CollectMatches(Patterns[patternIndexes[index]], text))
                {
                    matched = true;
                    // Every table-driven pass formats group 2 with one template and then reverses
                    // the second initial substitution in the formatted output.
                    text = ReplaceGroup(text, match, ReplaceText(FormatOneArg(BoxValue(templateIds[index]), GroupOf(match, 2)), BoxValue(88946), BoxValue(18206)));
                }
            }

            foreach (Match match in CollectMatches(Patterns[17], text))
            {
                matched = true;
                // argument becomes either the group 3 text or "", so the template always receives
                // a string in the first slot.
                string argument = "";
                if (IsNotEqualText(GroupOf(match, 3).ToString(), string.Empty))
                    argument = GroupOf(match, 3).ToString();
                text = ReplaceGroup(text, match, ReplaceText(FormatTemplateArgs(BoxValue(116970), argument, GroupOf(match, 4), GroupOf(match, 5)), BoxValue(88946), BoxValue(18206)));
            }

            foreach (Match match in CollectMatches(Patterns[22], text))
            {
                matched = true;
                text = ReplaceGroup(text, match, ReplaceText(FormatTemplate(BoxValue(117130), GroupOf(match, 1), GroupOf(match, 2)), BoxValue(88946), BoxValue(18206)));
            }

            foreach (Match match in CollectMatches(Patterns[14], text))
            {
                // This pass runs after all the flag-setting passes, so matched already reflects
                // the whole text. Group 2 is joined between fixed text when something matched, and
                // formatted with a one-argument template otherwise.
                if (matched)
                    text = ReplaceGroup(text, match, JoinThreeValues(BoxValue(117008), GroupOf(match, 2), BoxValue(117052)));
                else
                    text = ReplaceGroup(text, match, FormatOneArg(BoxValue(117060), GroupOf(match, 2)));
            }

            foreach (Match match in CollectMatches(Patterns[18], text))
            {
                string value = GroupOf(match, 3).ToString();
                if (matched)
                {
                    // Group 3 selects one of three outputs: a numeric value, a value equal to
                    // BoxValue(117272), or anything else. Each of these has a separate form for
                    // the matched and unmatched cases.
                    if (IsNumericText(value))
                        text = ReplaceGroup(text, match, ConcatArray(new object[] { BoxValue(117224), GroupOf(match, 2), BoxValue(34702), GroupOf(match, 3), BoxValue(117264) }));
                    else if (IsEqualText(value, BoxValue(117272)))
                        text = ReplaceGroup(text, match, ConcatPair(GroupOf(match, 2), BoxValue(117282)));
                    else
                        text = ReplaceGroup(text, match, ConcatArray(new object[] { BoxValue(117224), GroupOf(match, 2), BoxValue(117306), GroupOf(match, 3), BoxValue(117314) }));
                }
                else
                {
                    if (IsNumericText(value))
                        text = ReplaceGroup(text, match, FormatTemplate(BoxValue(117324), GroupOf(match, 2), GroupOf(match, 3)));
                    else if (IsEqualText(value, BoxValue(117272)))
                        text = ReplaceGroup(text, match, FormatOneArg(BoxValue(117398), GroupOf(match, 2)));
                    else
                        text = ReplaceGroup(text, match, FormatTemplate(BoxValue(117466), GroupOf(match, 2), GroupOf(match, 3)));
                }
            }

            foreach (Match match in CollectMatches(Patterns[19], text))
            {
                // When something matched, the raw group 2 text replaces the match. Otherwise the
                // trimmed group 2 text is formatted into a template.
                if (matched)
                    text = ReplaceGroup(text, match, GroupOf(match, 2).ToString());
                else
                    text = ReplaceGroup(text, match, FormatOneArg(BoxValue(117544), TrimText(GroupOf(match, 2).ToString())));
            }

            // Any flag-setting hit returns the rewritten text with the BoxValue(42410) marker
            // appended.
            if (matched)
                return (string)ConcatText(text, BoxValue(42410));

            // If nothing matched and the text is blank once trimmed, the method returns the empty
            // result.
            if (!IsNotEqualText(TrimText(text), ""))
                return result;

            // Text that matched nothing is wrapped between fixed prefix and suffix after one
            // internal substitution, and then two more fixed replacements are applied to the
            // wrapped result.
            result = (string)ConcatThree(BoxValue(117708), ReplaceText(text, BoxValue(112976), BoxValue(117766)), BoxValue(117778));
            result = (string)ReplaceText(result, BoxValue(117788), BoxValue(117810));
            result = (string)ReplaceText(result, BoxValue(117824), BoxValue(117854));
            return result;
        }

        /// <summary>
        /// Materialises every match into a list before any caller edits the text. Because of this,
        /// replacing matches inside the foreach loops never disturbs the enumeration. If there are
        /// no matches, the list is empty and the pass's loop body does not run.
        /// </summary>
        private static List<Match> CollectMatches(object pattern, string text)
        {
            List<Match> matches = new List<Match>();
            IEnumerator enumerator = (IEnumerator)GetMatchEnumerator(MatchRegex(pattern, text));
            try
            {
                while (MoveNextItem(enumerator))
                    matches.Add((Match)GetCurrentItem(enumerator));
            }
            finally
            {
                // The enumerator is disposed in the finally block even when reading a match
                // throws, but only if it implements IDisposable.
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                    DisposeResource(disposable);
            }
            return matches;
        }

        /// <summary>
        /// Returns the group as object, so callers call ToString when they need text. Index 0 is
        /// what ReplaceGroup uses as the whole matched text.
        /// </summary>
        private static object GroupOf(Match match, int index)
        {
            return GetGroupAt(GetGroups(match), index);
        }

        private static string ReplaceGroup(string text, Match match, object replacement)
        {
            // The replacement is located by the matched text rather than by position. Matches
            // collected before earlier replacements therefore still find their target after the
            // text has changed length.
            return (string)ReplaceText(text, GroupOf(match, 0).ToString(), replacement);
        }
    }
}
