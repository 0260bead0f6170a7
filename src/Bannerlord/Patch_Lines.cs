/*
 * Reverses the order of a laid-out text's line tokens when its value holds Arabic-script
 * characters and the active language is not English. Two Harmony patches do this. A postfix on
 * RichText.CalculateTextOutput reverses the RichText output directly. A transpiler on
 * Text.RecalculateTextMesh(float) inserts a call to ReverseTokens just before each
 * TextMeshGenerator.Refresh call, handing it the method's TextOutput local and the Text. Both
 * reach engine members through reflection and return without change when a member is not found.
 */
using HarmonyLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using TaleWorlds.Localization;
using TaleWorlds.TwoDimension;

namespace FarsiSupport.Bannerlord
{
    [HarmonyPatch(typeof(RichText), "CalculateTextOutput")]
    public static class PatchRichTextLines
    {
        [HarmonyPostfix]
        public static void LineRe(object __instance)
        {
            FarsiSettingsVar.UpdateFromSettings();
            string activeLanguage = MBTextManager.ActiveTextLanguage;
            if (activeLanguage == "English" || activeLanguage == null) return;
            if (__instance == null) return;

            var type = __instance.GetType();

            var valueProp = AccessTools.Property(type, "Value");
            if (valueProp == null) return;
            if (!(valueProp.GetValue(__instance) is string text) || string.IsNullOrEmpty(text)) return;

            if (!lib.FarsiTextUtil.AnyArabic(text)) return;

            var textOutputProp = AccessTools.Property(type, "TextOutput");
            if (textOutputProp == null) return;

            var textOutput = textOutputProp.GetValue(__instance);
            if (textOutput == null) return;

            var tokensField = AccessTools.Field(textOutput.GetType(), "_tokensWithLines");
            if (tokensField == null) return;

            var tokensObj = tokensField.GetValue(textOutput);
            if (!(tokensObj is IList tokensList) || tokensList.Count <= 1) return;

            int count = tokensList.Count;
            // In-place swap from both ends: with four tokens, 0 swaps with 3 and 1 with 2; with an
            // odd count the middle token stays put.
            for (int i = 0, j = count - 1; i < j; i++, j--)
            {
                (tokensList[j], tokensList[i]) = (tokensList[i], tokensList[j]);
            }
        }
    }

    [HarmonyPatch]
    public static class PatchTextLines
    {
        /// <summary>
        /// Resolved by name at patch time; null means the type or its float overload was not found.
        /// </summary>
        public static MethodBase TargetMethod()
        {
            Type type = AccessTools.TypeByName("TaleWorlds.TwoDimension.Text");
            if (type == null) return null;
            return AccessTools.Method(type, "RecalculateTextMesh", new Type[] { typeof(float) });
        }

        [HarmonyTranspiler]
        public static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
        {
            // Every early return below hands back the original instructions, so a missing method,
            // type, constructor or local leaves RecalculateTextMesh as it was.
            var list = new List<CodeInstruction>(instructions);

            var reverseTokensMethod = AccessTools.Method(typeof(PatchTextLines), nameof(ReverseTokens));
            if (reverseTokensMethod == null)
            {
                return list;
            }

            var textOutputType = AccessTools.TypeByName("TaleWorlds.TwoDimension.TextOutput");
            if (textOutputType == null)
            {
                return list;
            }

            var textOutputCtor = textOutputType.GetConstructor(new[] { typeof(float) });
            if (textOutputCtor == null)
            {
                return list;
            }

            // Takes the first newobj of TextOutput(float) that is directly followed by stloc or
            // stloc.s with a LocalBuilder operand. The bound stops one short so list[i + 1] is
            // always valid. A store through the short stloc.0 to stloc.3 forms carries no operand
            // and is not matched.
            LocalBuilder textOutputLocal = null;
            for (int i = 0; i < list.Count - 1; i++)
            {
                var instr = list[i];
                if (instr.opcode == OpCodes.Newobj)
                {
                    if (instr.operand is ConstructorInfo ctor && ctor == textOutputCtor)
                    {
                        var next = list[i + 1];
                        if (next.opcode == OpCodes.Stloc_S || next.opcode == OpCodes.Stloc)
                        {
                            if (next.operand is LocalBuilder lb)
                            {
                                textOutputLocal = lb;
                                break;
                            }
                        }
                    }
                }
            }

            if (textOutputLocal == null)
            {
                return list;
            }

            for (int i = 0; i < list.Count; i++)
            {
                var instr = list[i];
                // Matched only by declaring type full name and method name, so every Refresh
                // overload on TextMeshGenerator gets the call.
                if (instr.opcode == OpCodes.Callvirt)
                {
                    if (instr.operand is MethodInfo minfo)
                    {
                        var declType = minfo.DeclaringType;
                        var nameMatch = minfo.Name == "Refresh";
                        if (declType != null && declType.FullName == "TaleWorlds.TwoDimension.TextMeshGenerator" && nameMatch)
                        {
                            // These three go before each Refresh call. ReverseTokens consumes the
                            // pushed local and the Text itself and returns void, so the stack that
                            // Refresh sees is unchanged.
                            list.Insert(i, new CodeInstruction(OpCodes.Ldloc_S, textOutputLocal));
                            list.Insert(i + 1, new CodeInstruction(OpCodes.Ldarg_0));
                            list.Insert(i + 2, new CodeInstruction(OpCodes.Call, reverseTokensMethod));
                            // Skips the three inserted instructions; together with the loop's own
                            // increment, this also steps over the Refresh call, so it is never
                            // matched again.
                            i += 3;
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Looked up once at type initialization; if TextOutput is not found, LineCountProperty is
        /// null and ReverseTokens returns early on every call. NonPublic is included so a
        /// non-public LineCount is also found.
        /// </summary>
        private static readonly Type TextOutputType = AccessTools.TypeByName("TaleWorlds.TwoDimension.TextOutput");
        private static readonly PropertyInfo LineCountProperty = TextOutputType?
            .GetProperty("LineCount", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        /// <summary>
        /// Like the RichText postfix, this reverses the lines only when the Text's Value holds
        /// Arabic-script characters and a language other than English is active.
        /// </summary>
        public static void ReverseTokens(object textOutputObj, object textObj)
        {
            FarsiSettingsVar.UpdateFromSettings();
            string activeLanguage = MBTextManager.ActiveTextLanguage;
            if (activeLanguage == "English" || activeLanguage == null) return;
            if (textOutputObj == null || LineCountProperty == null) return;
            var valueProp = AccessTools.Property(textObj.GetType(), "Value");
            if (valueProp == null || !(valueProp.GetValue(textObj) is string text) || !lib.FarsiTextUtil.AnyArabic(text)) return;

            // A LineCount of zero or one returns before the token list is touched, even when the
            // list holds several tokens.
            object val = LineCountProperty.GetValue(textOutputObj);
            if (!(val is int lineCount) || lineCount <= 1) return;

            var field = AccessTools.Field(textOutputObj.GetType(), "_tokensWithLines");
            if (field == null) return;

            var tokensObj = field.GetValue(textOutputObj);
            if (!(tokensObj is IList tokensList) || tokensList.Count <= 1) return;

            // Same end-to-end swap as in the postfix above.
            int count = tokensList.Count;
            for (int i = 0, j = count - 1; i < j; i++, j--)
            {
                (tokensList[j], tokensList[i]) = (tokensList[i], tokensList[j]);
            }
        }
    }
}
