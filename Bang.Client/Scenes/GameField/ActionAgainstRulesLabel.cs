/*
 * Shows a localized message for a rules-check result and fades it away. Awake loads the string
 * table, and ViewMessage looks up the text by the result's name. Update lowers the alpha of the
 * text, background and outline each frame. The label destroys itself once the delay has passed or
 * when clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

using System;

using Bang.GameLogic;


namespace Bang.Client.Scenes.GameField
{
    internal class ActionAgainstRulesLabel : MonoBehaviour
    {
        [SerializeField] private TableReference actionAgainstRulesLocalizationTableReference = "ActionAgainstRulesLocalizationTable";
        [SerializeField] private TMPro.TMP_Text text;
        [SerializeField] private Image background;
        [SerializeField] private Outline outline;
        private StringTable _actionAgainstRulesLocalizationTable;
        private DateTime _appearanceTime;
        /// <summary>
        /// Lifetime of the label in milliseconds, counted from Start.
        /// </summary>
        private double _delayBetweenDisappearingMilliseconds = 2500;


        private void Awake()
        {
            _actionAgainstRulesLocalizationTable = LocalizationSettings.StringDatabase.GetTable(actionAgainstRulesLocalizationTableReference);
        }

        private void Start()
        {
            _appearanceTime = DateTime.Now;
        }

        private void Update()
        {
            double sinceAppear = (DateTime.Now - _appearanceTime).TotalMilliseconds;
            if (sinceAppear > _delayBetweenDisappearingMilliseconds)
            {
                Destroy(gameObject);
                return;
            }
            // Alpha falls linearly from 1 to 0; for example, 1000 ms after appearing it is 1 -
            // 1000/2500 = 0.6.
            float alpha = (float)(1 - sinceAppear / _delayBetweenDisappearingMilliseconds);
            Color tempColor;

            // Colors are structs, so each one is copied, changed and assigned back.
            tempColor = background.color;
            tempColor.a = alpha;
            background.color = tempColor;
            tempColor = text.color;
            tempColor.a = alpha;
            text.color = tempColor;
            tempColor = outline.effectColor;
            tempColor.a = alpha;
            outline.effectColor = tempColor;
        }

        public void ViewMessage(RulesCheckResult rulesCheck)
        {
            StringTableEntry entry = _actionAgainstRulesLocalizationTable.GetEntry(rulesCheck.ToString());
            // A result with no table entry has nothing to show, so the label removes itself.
            if (entry != null)
            {
                text.text = entry.GetLocalizedString();
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public void OnClick()
        {
            Destroy(gameObject);
        }
    }
}
