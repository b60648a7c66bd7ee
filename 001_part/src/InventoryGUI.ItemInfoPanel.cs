/*
 * Draws the inventory screen's item detail panels with Unity's immediate-mode GUI. DrawItemInfo
 * stacks a title row, optional comparison, description, count and expiration rows, then one bar
 * row per stat, while DrawItemStats stacks text stat rows chosen by drawOption. Both move one row
 * rectangle downward, adding its height to y after each row, and alternate row backgrounds between
 * two dark tints through an index toggled between 0 and 1. Both change the shared styles
 * statStyle1 and statStyle2 and GUI.color, and those changes persist into later draw calls. Each
 * can finish by calling DrawAttachments with the rectangle below its last row, which draws an icon
 * strip and sets the control's hover tooltip.
 */
using System;
using UnityEngine ;
using Boo.Lang;
using UnityScript.Lang;

public partial class InventoryGUI : INavigable
{
	//////////////////////////////////////////////////
	
    public override void DrawItemInfo ()
    {
        // The skin's box background serves as a flat texture, tinted through GUI.color, for every
        // row background and bar.
        Texture2D t_01 = GUIControl.TheSkin.box.normal.background;
        Rect r_01 = itemInfoCustom.GetAlignedPos();
        // Alternating row tints at 60% of the panel alpha; r_04 indexes this array and is flipped
        // with (r_04+1)%2 after each row, so rows alternate lighter and darker.
        Color[] r_02 = new Color[]{
            new Color(0.2f, 0.2f, 0.2f, itemInfoCustom.alpha*0.6f), 
            new Color(0.1f, 0.1f, 0.1f, itemInfoCustom.alpha*0.6f)
        };

        // Row cursor for the whole panel; the title row is 5% of screen height (54 px on a 1080 px
        // screen), and later rows switch to 15 scaled units.
        Rect r_03 = new Rect(
            r_01.x,
            r_01.y,
            r_01.width,
            Screen.height*0.05f
        );
		GUI.contentColor = Color.white;
        		
		GUIStyle tmpStyle = new GUIStyle(GUIControl.TheSkin.label);
		tmpStyle.normal.textColor = Color.white;
		tmpStyle.alignment = TextAnchor.MiddleLeft;
        tmpStyle.font = regularFont;
		tmpStyle.fontStyle = FontStyle.Normal;
		tmpStyle.fontSize = (int)(10.0f*GUIControl.screenRatio.y);

        int r_04=0;
		float incCompHeight ;
		float itemDescriptionHt ;
        int dx = itemDetailTitle.xOffset ;
		// Horizontal inset comes from the title's xOffset as a content offset; left padding is
		// zeroed so the inset is not applied twice.
		tmpStyle.contentOffset = new Vector2 (dx, tmpStyle.contentOffset.y) ;
        tmpStyle.padding.left = 0;
        statStyle1.fontSize = tmpStyle.fontSize;
		// Title background is drawn black at the panel's alpha before the text colour is set back
		// to white.
		GUI.color = new Color(0,0,0, itemInfoCustom.alpha);
        GUI.DrawTexture(r_03, t_01);
        GUI.color = new Color(1,1,1, itemInfoCustom.alpha);
        statStyle1.fontSize = itemInfoCustom.fontSize;
        GUI.Label(r_03, curInventoryItem.title.ToUpper(), statStyle1); // title
        // The tier label is drawn only when the tier feature is on, the tier is positive and the
        // item is a weapon, dual weapon, headgear or vest; it shares the title's rectangle.
        if (FeatureManager.tier && curInventoryItem.tier > 0)
        {
            if (curInventoryItem.itemType == ItemType.Weapon ||
                    curInventoryItem.itemType == ItemType.DUAL_WEAPON ||
                    curInventoryItem.itemType == ItemType.HeadGear ||
                    curInventoryItem.itemType == ItemType.Vest)
            {
                statStyle2.fontSize = (int)(10 * GUIControl.screenRatio.y);
                GUI.Label(r_03, "TIER " + curInventoryItem.tier, statStyle2);
                // statStyle2 keeps this 15-unit size until the reset further down.
                statStyle2.fontSize = (int)(15 * GUIControl.screenRatio.y);
            }
        }
        // Moves below the title; every following row is 15 scaled units tall unless it is
        // enlarged.
        r_03.y+=r_03.height;
        r_03.height=15*GUIControl.screenRatio.y;
		
        r_04 = 0;
        // The comparison row appears only when compString has text.
        if (!String.IsNullOrEmpty(compString) && (compString!=String.Empty))
        {
            // Long text shrinks the font: over 30 characters the size is round(300/length) scaled,
            // so 60 characters give 5 units; 30 or fewer keep 10 units.
            if (itemDetailComp.text.Length > 30)
                statStyle1.fontSize = (int)(Mathf.RoundToInt(300f/itemDetailComp.text.Length)*GUIControl.screenRatio.y);
            else
                statStyle1.fontSize = (int)(10.0f*GUIControl.screenRatio.y);
            GUI.color = r_02[r_04];
            r_04 = (r_04+1)%2;
            GUI.DrawTexture(r_03, t_01);

            // Yellow text with its alpha replaced by the panel alpha, so the comparison fades with
            // the panel.
            GUI.color = Color.yellow;
			float tmp_01 = itemInfoCustom.alpha;
			Color tmp_02 = GUI.color;
			tmp_02.a = tmp_01 ;
			Color tmp_03 ;
			GUI.color = tmp_03 = tmp_02;
            // statStyle1 is shared, so italic is set only for this label and put back to normal
            // right after.
            statStyle1.fontStyle = FontStyle.Italic;
            GUI.Label(r_03, compString, statStyle1);
            statStyle1.fontStyle = FontStyle.Normal;

            r_03.y += r_03.height;
        }

		// Resets the three styles to one 10-unit size so the remaining rows match, after the title
		// and comparison changed them.
		tmpStyle.fontSize = (int) (10.0f*GUIControl.screenRatio.y);
        statStyle1.fontSize = statStyle2.fontSize = tmpStyle.fontSize;
        if (!String.IsNullOrEmpty(curInventoryItem.description) && (curInventoryItem.description != String.Empty))
        {
            GUI.color = r_02[r_04];
            r_04 = (r_04 + 1) % 2;
            
			// Measures a one-line string and the description at the label width; if the
			// description wraps, the row height is doubled, never more.
			incCompHeight = statStyle1.CalcHeight(new GUIContent("123"), r_03.width-5);
			itemDescriptionHt = statStyle1.CalcHeight(new GUIContent(curInventoryItem.description), r_03.width-5);
			
			if (itemDescriptionHt > incCompHeight)
                r_03.height=r_03.height*2;
	
			GUI.DrawTexture(r_03, t_01);

            GUI.color = new Color(1, 1, 1, itemInfoCustom.alpha);
            // The label is narrowed by 5 to match the width used for measuring, then restored for
            // the following rows.
            r_03.width -= 5;
            GUI.Label(r_03, curInventoryItem.description, statStyle1); // description
            r_03.width += 5;
            
			r_03.y += r_03.height;
			
			// After a doubled description row, the standard row height is restored for later rows.
			if (itemDescriptionHt > incCompHeight)
                r_03.height=15*GUIControl.screenRatio.y;
        }

        // A count row appears only for stacks of more than one.
        if (curInventoryItemCount > 1)
        {
            GUI.color = r_02[r_04];
            r_04 = (r_04 + 1) % 2;
            GUI.DrawTexture(r_03, t_01);

            GUI.color = new Color(1, 1, 1, itemInfoCustom.alpha);
            GUI.Label(r_03, "COUNT", statStyle1);
            GUI.Label(r_03, curInventoryItemCount.ToString(), statStyle2);

            r_03.y += r_03.height;
        }
		
		// expiration
			
		string tmp_str = string.Empty;
		
		// Instance data takes precedence; otherwise the template's expiration is multiplied by
		// 3600 (2 becomes 7200) before formatting, and a positive template value is required.
		if (curInventoryItemData != null)
			tmp_str = controller.formatExpiration(curInventoryItemData.expiration);
		else if (curInventoryItem.expiration>0)
			tmp_str = controller.formatExpiration(curInventoryItem.expiration*3600);
			
		// The expiration row is drawn only when the formatter returned text.
		if (tmp_str != string.Empty)
		{
			GUI.color = r_02[r_04];
			r_04 = (r_04 + 1) % 2;
			GUI.DrawTexture(r_03, t_01);

			GUI.color = new Color(1, 1, 1, itemInfoCustom.alpha);
			GUI.Label(r_03, "EXPIRES", statStyle1);
			GUI.Label(r_03, tmp_str, statStyle2);

			r_03.y += r_03.height;
		}
			
        // Without stat values, or for a negative item id, the panel ends here and neither stat
        // bars nor attachments are drawn.
        if (itemStatValues == null||UnityScript.Lang.Extensions.get_length(itemStatValues) == 0 || curInventoryItem.id<0)
			
			return;
			
		if (curInventoryItem.itemType == ItemType.Vest)
		{
			GUI.color = r_02[r_04];
			r_04 = (r_04 + 1) % 2;
			GUI.DrawTexture(r_03, t_01);

			GUI.color = new Color(1, 1, 1, itemInfoCustom.alpha);
			GUI.Label(r_03, "REDUCES HEADSHOT DAMAGE", statStyle1);
			r_03.y += r_03.height;
		}
		
		//=======================================================================
        
		int r_05 = (int)(3.0f*GUIControl.screenRatio.y);
		// r_06 is both the gap and, through r_08, the thickness of each stat bar.
		int r_06 = (int)(6.0f * GUIControl.screenRatio.y); // proper gap is 6
		int r_07 = (int)r_03.y ;
		int r_08 = r_06;
		// The name column width is the measured width of statNames[2] plus the title offset, and
		// it is the same for every stat row.
		int r_09 = (int)(tmpStyle.CalcSize(new GUIContent(statNames[2])).x+itemDetailTitle.xOffset) ;
        
		Rect r_10 = new Rect(r_01.x, r_07, r_09, r_03.height);
		
        // When damage over distance is enabled, the percentage box grows by 20 scaled units and
        // the bars shrink by the same amount.
        int addHeight = (int)(!FeatureManager.damageOverDistance ? 0 : 20 * GUIControl.screenRatio.y); 

		// Percentage box at the right edge; with ratio 1, a 15 px row and no extra width, x is
		// xMax-27, width 19.5 and height 9, and the next line centres it 3 px down.
		Rect r_11 = new Rect(r_01.xMax-r_10.height*2+r_05 - addHeight, r_07, r_10.height * 1.7f - r_05*2 + addHeight, r_10.height-r_05*2);
		r_11.y+=(r_03.height-r_11.height)/2;
		
		// Bar track length: with a 300 px panel, an 80 px name column and 15 px rows, it is
		// 300-80-6-30 = 184.
		int r_12 = (int)(r_01.width - r_09 - r_05*2 - r_10.height*2 - addHeight);
		// The track starts one pad after the name column and is centred vertically in the row.
		Rect r_13 = new Rect(r_01.x + r_10.width + r_05, r_07 + (r_03.height - r_08)/2, r_12, r_08);

		Rect r_14 = new Rect();

        r_01.height = r_06 * 2 + (r_06 + r_08 * 2) * UnityScript.Lang.Extensions.get_length(itemStatValues);
        
        // bar colors
		Color col_01 = new Color(0.35f, 0.35f, 0.3f, 1.0f);
		// Gray times 1.5 gives a lighter gray for the raw value bar.
		Color col_02 = Color.gray*1.5f;
		Color col_03 = new Color(0.7f, 0.2f, 0.2f, 1.0f);
		Color col_04 = new Color(0.15f, 0.6f, 0.15f, 1.0f);
		// different font size for percentage labels
		int oldFontSize = GUIControl.TheSkin.customStyles[5].fontSize;
		// customStyles[5] belongs to the shared skin, so its font size is saved, changed for the
		// percentage labels and restored after the loop.
		GUIControl.TheSkin.customStyles[5].fontSize = tmpStyle.fontSize;
		
        // For each stat, itemStatNames[i] selects the displayed name and itemStatValues[i] is the
        // filled fraction of the track.
        for (int i = 0; i < UnityScript.Lang.Extensions.get_length(itemStatValues); ++i)
        {
            GUI.color = r_02[r_04];
            r_04 = (r_04+1)%2;
            GUI.DrawTexture(r_03, t_01);

			GUI.color = Color.white ;
            GUI.Label(r_10, statNames[itemStatNames[i]], tmpStyle); // stat name

			r_13.width = r_12 ;
			GUI.color = col_01;
            GUI.DrawTexture(r_13, t_01); // background bar
            
			// The raw bar is at least 2 px, so a zero stat stays visible; a value of 0.5 on a 184
			// px track gives 92 px.
			r_13.width = Mathf.Max(2, itemStatValues[i]*r_12);
			GUI.color = col_02 ;
            GUI.DrawTexture(r_13, t_01); // raw bar
            
			// The delta bar starts at the raw bar's end with width round(-delta*track), so a
			// negative delta reaches right and a positive delta gives a negative width that
			// reaches back left.
			r_14 = r_13 ;
            r_14.x = r_13.xMax;
			r_14.width = Mathf.RoundToInt(-itemStatDeltas[i]*r_12);

			// Clamps keep the delta bar from ending at or before the raw bar's start; with a 92 px
			// raw bar and delta 0.6 the far edge would fall 18 px before the start, so it is set 2
			// px after it.
			if (r_14.xMin <= r_13.xMin) r_14.xMin = r_13.xMin + 2;
			if (r_14.xMax <= r_13.xMin) r_14.xMax = r_13.xMin + 2;
            
			// A zero or negative delta draws red and a positive delta draws green.
			if (itemStatDeltas[i]<=0) GUI.color = col_03 ;
			else GUI.color = col_04 ;
			
			GUI.DrawTexture(r_14, t_01); // delta bar
			GUI.color = Color.white ;

			if (!String.IsNullOrEmpty(itemStatText[i]) && (itemStatText[i]!=String.Empty))
                GUI.Label(r_11, itemStatText[i], GUIControl.TheSkin.customStyles[5]); // % text

            // Name, bar and percentage rectangles advance by r_10's height, which was taken from
            // the row height, so they stay in step with r_03.
            r_13.y += r_10.height;
            r_10.y += r_10.height;
            r_11.y += r_10.height;
            r_03.y += r_03.height;
        }

		GUIControl.TheSkin.customStyles[5].fontSize = oldFontSize;

        // The attachment strip starts directly below the last stat row.
        DrawAttachments(itemInfoCustom, r_03);
    }

    //////////////////////////////////////////////////////////////////////////

    public override void DrawItemStats()
    {
        // With no current item, nothing is drawn, not even the title.
        if (curInventoryItem == null)
            return;

        Rect r_01 = itemStatsCustom.GetAlignedPos();
        Texture2D t_01 = GUIControl.TheSkin.box.normal.background;
        Color col_01 = new Color(0, 0, 0, itemStatsCustom.alpha);
        Color col_02 = new Color(1, 1, 1, itemStatsCustom.alpha);
        Color[] r_02 = new Color[]{
            new Color(0.2f, 0.2f, 0.2f, itemStatsCustom.alpha*0.6f), 
            new Color(0.1f, 0.1f, 0.1f, itemStatsCustom.alpha*0.6f)
        };

        GUI.contentColor = Color.white;

        //------------------------------------------------------

        int c_01 = 5;
        // Sets fixed horizontal offsets of 5 and -5 on the shared stat styles; these stay in
        // effect after this method returns.
        Vector2 cvb = statStyle1.contentOffset;
        statStyle1.contentOffset = new Vector2(cvb.x = c_01, cvb.y);
        int c_02 = -5;
        Vector2 cvb2 = statStyle2.contentOffset;
        statStyle2.contentOffset = new Vector2(cvb2.x = c_02, cvb2.y);
       
        Rect r_03 = new Rect(
            r_01.x,
            r_01.y,
            r_01.width,
            Screen.height*0.05f
        );
        GUI.color = col_01;
        GUI.DrawTexture(r_03, t_01);

        GUI.color = col_02;
        statStyle1.fontSize = itemStatsCustom.fontSize;
        GUI.Label(r_03, curInventoryItem.title.ToUpper(), statStyle1); // title
        // Unlike DrawItemInfo, the tier label here is not limited to particular item types.
        if (FeatureManager.tier && curInventoryItem.tier > 0)
            GUI.Label(r_03, "TIER " + curInventoryItem.tier, statStyle2);
        r_03.y += r_03.height;
        r_03.height = 15 * GUIControl.screenRatio.y;
        // r_04 is the label rectangle and moves with r_03; only the description branch changes its
        // height.
        Rect r_04 = r_03;
        int r_05 = 0;
        int r_06 = (int)(10 * GUIControl.screenRatio.y);
        statStyle1.fontSize = statStyle2.fontSize = (int)(10 * GUIControl.screenRatio.y);

        // Each branch draws its first row at the current position, then advances before each later
        // row, so r_03 ends on the last row drawn.
        if (drawOption == 2)
        {
            GUI.color = r_02[r_05];
            r_05 = (r_05 + 1) % 2;
            GUI.DrawTexture(r_03, t_01);

            GUI.color = col_02;
            GUI.Label(r_04, "DAMAGE", statStyle1);
            GUI.Label(r_04, curItemDamage.ToString(), statStyle2);

            // A min damage row is added only when the minimum differs from the base damage.
            if (curInventoryItem.stats_damage != curInventoryItem.stats_minDamage)
            {
				r_03.y += r_03.height;
				r_04.y += r_03.height;
                GUI.color = r_02[r_05];
                r_05 = (r_05 + 1) % 2;
                GUI.DrawTexture(r_03, t_01);

                GUI.color = col_02;
                GUI.Label(r_04, "MIN DAMAGE", statStyle1);
                GUI.Label(r_04, curItemMinDamage.ToString(), statStyle2);
            }

            // Equal ranges give one RANGE row; otherwise effective and max range get a row each.
            if (curInventoryItem.stats_range == curInventoryItem.stats_effectiveRange)
            {
                r_03.y += r_03.height;
                r_04.y += r_03.height;

                GUI.color = r_02[r_05];
                r_05 = (r_05 + 1) % 2;
                GUI.DrawTexture(r_03, t_01);

                GUI.color = col_02;
                GUI.Label(r_04, "RANGE", statStyle1);
                GUI.Label(r_04, curInventoryItem.stats_range + "m", statStyle2);
            }
            else
            {
                r_03.y += r_03.height;
                r_04.y += r_03.height;

                GUI.color = r_02[r_05];
                r_05 = (r_05 + 1) % 2;
                GUI.DrawTexture(r_03, t_01);

                GUI.color = col_02;
                GUI.Label(r_04, "EFF RANGE", statStyle1);
                GUI.Label(r_04, curInventoryItem.stats_effectiveRange + "m", statStyle2);

                r_03.y += r_03.height;
                r_04.y += r_03.height;
                GUI.color = r_02[r_05];
                r_05 = (r_05 + 1) % 2;
                GUI.DrawTexture(r_03, t_01);

                GUI.color = col_02;
                GUI.Label(r_04, "MAX RANGE", statStyle1);
                GUI.Label(r_04, curInventoryItem.stats_range + "m", statStyle2);
            }

            r_03.y += r_03.height;
            r_04.y += r_03.height;
            GUI.color = r_02[r_05];
            r_05 = (r_05 + 1) % 2;
            GUI.DrawTexture(r_03, t_01);

            GUI.color = col_02;
            GUI.Label(r_04, "FIRE RATE", statStyle1);
            // Rates below 1 read as one shot per that many seconds (0.5 gives "1x/0.5s");
            // otherwise rate per second (3 gives "3/s").
            if (curInventoryItem.stats_fireRate < 1)
                GUI.Label(r_04, "1x/" + curInventoryItem.stats_fireRate + "s", statStyle2);
            else
                GUI.Label(r_04, curInventoryItem.stats_fireRate + "/s", statStyle2);
        }
        else if (drawOption == 0 || drawOption == 1)
        {
            GUI.color = r_02[r_05];
            r_05 = (r_05 + 1) % 2;
            GUI.DrawTexture(r_03, t_01);

            GUI.color = col_02;
            GUI.Label(r_04, "DAMAGE", statStyle1);
            GUI.Label(r_04, curItemDamage.ToString(), statStyle2);

            // Damage over distance adds min damage, mobility and effective range rows; mobility,
            // accuracy and recoil are fractions shown times 100, so 0.75 gives "75%".
            if (FeatureManager.damageOverDistance)
            {
                r_03.y += r_03.height;
                r_04.y += r_03.height;

                GUI.color = r_02[r_05];
                r_05 = (r_05 + 1) % 2;
                GUI.DrawTexture(r_03, t_01);

                GUI.color = col_02;
                GUI.Label(r_04, "MIN DAMAGE", statStyle1);
                GUI.Label(r_04, curItemMinDamage.ToString(), statStyle2);

                r_03.y += r_03.height;
                r_04.y += r_03.height;

                GUI.color = r_02[r_05];
                r_05 = (r_05 + 1) % 2;
                GUI.DrawTexture(r_03, t_01);

                GUI.color = col_02;
                GUI.Label(r_04, "MOBILITY", statStyle1);
                GUI.Label(r_04, (curInventoryItem.stats_mobility * 100).ToString() + "%", statStyle2);

                r_03.y += r_03.height;
                r_04.y += r_03.height;

                GUI.color = r_02[r_05];
                r_05 = (r_05 + 1) % 2;
                GUI.DrawTexture(r_03, t_01);

                GUI.color = col_02;
                GUI.Label(r_04, "EFF RANGE", statStyle1);
                GUI.Label(r_04, curInventoryItem.stats_effectiveRange + "m", statStyle2);
            }

            r_03.y += r_03.height;
            r_04.y += r_03.height;

            GUI.color = r_02[r_05];
            r_05 = (r_05 + 1) % 2;
            GUI.DrawTexture(r_03, t_01);

            GUI.color = col_02;
            GUI.Label(r_04, "MAX RANGE", statStyle1);
            GUI.Label(r_04, curInventoryItem.stats_range + "m", statStyle2);

            r_03.y += r_03.height;
            r_04.y += r_03.height;

            GUI.color = r_02[r_05];
            r_05 = (r_05 + 1) % 2;
            GUI.DrawTexture(r_03, t_01);

            GUI.color = col_02;
            GUI.Label(r_04, "ACCURACY", statStyle1);
            GUI.Label(r_04, (curInventoryItem.stats_accuracy * 100).ToString() + "%", statStyle2);

            r_03.y += r_03.height;
            r_04.y += r_03.height;

            GUI.color = r_02[r_05];
            r_05 = (r_05 + 1) % 2;
            GUI.DrawTexture(r_03, t_01);

            GUI.color = col_02;
            GUI.Label(r_04, "FIRE RATE", statStyle1);
            if (curInventoryItem.stats_fireRate < 1)
                GUI.Label(r_04, "1x/" + curInventoryItem.stats_fireRate + "s", statStyle2);
            else
                GUI.Label(r_04, curInventoryItem.stats_fireRate + "/s", statStyle2);

            r_03.y += r_03.height;
            r_04.y += r_03.height;

            GUI.color = r_02[r_05];
            r_05 = (r_05 + 1) % 2;
            GUI.DrawTexture(r_03, t_01);

            GUI.color = col_02;
            GUI.Label(r_04, "RELOAD TIME", statStyle1);
            GUI.Label(r_04, curInventoryItem.stats_reload + "s", statStyle2);

            r_03.y += r_03.height;
            r_04.y += r_03.height;

            GUI.color = r_02[r_05];
            r_05 = (r_05 + 1) % 2;
            GUI.DrawTexture(r_03, t_01);

            GUI.color = col_02;
            GUI.Label(r_04, "RECOIL", statStyle1);
            GUI.Label(r_04, (curInventoryItem.stats_recoil * 100).ToString() + "%", statStyle2);

            r_03.y += r_03.height;
            r_04.y += r_03.height;

            GUI.color = r_02[r_05];
            r_05 = (r_05 + 1) % 2;
            GUI.DrawTexture(r_03, t_01);

            GUI.color = col_02;
            GUI.Label(r_04, "CAPACITY", statStyle1);
            GUI.Label(r_04, curInventoryItem.stats_capacity.ToString(), statStyle2);

            r_03.y += r_03.height;
            r_04.y += r_03.height;

            GUI.color = r_02[r_05];
            r_05 = (r_05 + 1) % 2;
            GUI.DrawTexture(r_03, t_01);

            GUI.color = col_02;
            GUI.Label(r_04, "MAG COUNT", statStyle1);
            GUI.Label(r_04, curInventoryItem.stats_clips.ToString(), statStyle2);

            r_03.y += r_03.height;
            r_04.y += r_03.height;

            GUI.color = r_02[r_05];
            r_05 = (r_05 + 1) % 2;
            GUI.DrawTexture(r_03, t_01);

            GUI.color = col_02;
            GUI.Label(r_04, "MAGNIFICATION", statStyle1);
            GUI.Label(r_04, curInventoryItem.stats_zoom + "x", statStyle2);
        }
        else if (drawOption == 3)
        {
            // Armor view for vests and headgear only; it returns early, so no attachment strip
            // follows.
            if (curInventoryItem.itemType == ItemType.Vest || curInventoryItem.itemType == ItemType.HeadGear)
            {
                GUI.color = r_02[r_05];
                r_05 = (r_05 + 1) % 2;
                GUI.DrawTexture(r_03, t_01);

                GUI.color = col_02;
                GUI.Label(r_04, "ARMOR", statStyle1);
                GUI.Label(r_04, curItemArmor.ToString(), statStyle2);

                if (curInventoryItem.itemType == ItemType.Vest)
                {
                    r_03.y += r_03.height;
                    r_04.y += r_03.height;

                    GUI.color = r_02[r_05];
                    r_05 = (r_05 + 1) % 2;
                    GUI.DrawTexture(r_03, t_01);

                    GUI.color = col_02;
                    GUI.Label(r_04, "REDUCES HEADSHOT DAMAGE", statStyle1);
                }
            }
            return;
        }
        else if (drawOption == 4)
        {
            GUI.color = r_02[r_05];
            r_05 = (r_05 + 1) % 2;

            // Same wrap test as in DrawItemInfo, but both the background and label rectangles are
            // doubled and then restored.
            float height_01 = statStyle1.CalcHeight(new GUIContent("123"), r_04.width-5);
			float height_02 = statStyle1.CalcHeight(new GUIContent(curInventoryItem.description), r_04.width-5);

			if (height_02 > height_01)
                r_03.height=r_04.height=r_03.height*2;

			GUI.DrawTexture(r_03, t_01);

            GUI.color = col_02;
            r_04.width -= 5;
            GUI.Label(r_04, curInventoryItem.description, statStyle1);
            r_04.width += 5;

			r_03.y += r_03.height;
			r_04.y += r_03.height ;

			if (height_02 > height_01)
                r_03.height=r_04.height=15*GUIControl.screenRatio.y;

			if (curInventoryItemCount > 1)
            {
                GUI.color = r_02[r_05];
                r_05 = (r_05 + 1) % 2;
                GUI.DrawTexture(r_03, t_01);

                GUI.color = col_02;
                GUI.Label(r_04, "COUNT", statStyle1);
                GUI.Label(r_04, "x" + curInventoryItemCount, statStyle2);
            }
            else if (state == InventoryState.Store)
            {
                string gco = null;
                // itemRefs and itemList.extraText are parallel by index; the first non-null ref
                // whose itemID matches the current item supplies the expiration text.
                for (int i = 0; i < UnityScript.Lang.Extensions.get_length(itemRefs); i++)
                {
                    if (ReferenceEquals(itemRefs[i], null))
                        continue;
                    if (itemRefs[i].itemID == curInventoryItem.id)
                    {
                        gco = itemList.extraText[i];
                        break;
                    }
                }
                if (gco != String.Empty)
                {
                    GUI.color = r_02[r_05];
                    r_05 = (r_05 + 1) % 2;
                    GUI.DrawTexture(r_03, t_01);

                    GUI.color = col_02;
                    GUI.Label(r_04, "EXPIRES", statStyle1);
                    GUI.Label(r_04, gco, statStyle2);
                }
            }
            return;
		}
        else
            return;


        // Moves past the last row drawn so the attachments start below it; only drawOption 0, 1
        // and 2 reach this point.
        r_03.y += r_03.height;
        DrawAttachments(itemStatsCustom, r_03);
    }

    /// <summary>
    /// This overload has an empty body; the two-argument overload below does the drawing.
    /// </summary>
    public override void DrawAttachments() // dummy method
    {
    }
     
    /// <summary>
    /// Draws an "ATTACHMENTS" header row at the given rectangle, then a tinted row below it holding
    /// square icons one row high, placed left to right.
    /// </summary>
    public override void DrawAttachments(GUIControl c, Rect pos)
    {
        if (attachmentList == null)
            return ;

        GUI.color = new Color(0,0,0,0.7f) ;
        GUI.DrawTexture(pos, GUIControl.TheSkin.box.normal.background) ;
        GUI.color = Color.white ;
        
        float tmp_01 ;
        float tmp_02 ;
		// The mouse position comes from the current GUI event, in the same coordinates as the icon
		// cells.
		Vector2 mouse = Event.current.mousePosition ;
		bool withinRect = false ;
		// Hover state and tooltip are cleared on every call, so they describe only the current
		// frame's icons.
		c.containsMouse = false ;
		c.tooltip = string.Empty ;
        float alpha = c.alpha;
        Color _col = GUI.color;
        _col.a = alpha;
        GUI.color = _col;
        statStyle1.fontStyle = FontStyle.Italic;
        statStyle1.alignment = TextAnchor.MiddleCenter;
        statStyle1.fontSize = (int)(10 * GUIControl.screenRatio.y);
        GUI.Label(pos, "ATTACHMENTS", statStyle1) ;
        statStyle1.fontStyle = FontStyle.Normal;
        statStyle1.alignment = TextAnchor.MiddleLeft;
        Color _col2 = new Color(0.2f, 0.2f, 0.2f, itemStatsCustom.alpha * 0.6f);
        pos.y += pos.height;
        GUI.color = _col2;
        GUI.DrawTexture(pos, GUIControl.TheSkin.box.normal.background);
        GUI.color = Color.white;

        // compute pos for attachments
        withinRect = false;
        GUI.color = Color.white ;
		
		// Each cell is a square as tall as the row; the icon inside it is inset by a 3-unit scaled
		// pad on every side.
		Rect attSquare = new Rect(pos.x, pos.y, pos.height, pos.height) ;

		int pad = (int) (3.0f*GUIControl.screenRatio.y);
		Rect icon_r = new Rect(attSquare.x+pad, attSquare.y+pad, attSquare.width-pad*2, attSquare.height-pad*2);

		if (attachmentList != null && UnityScript.Lang.Extensions.get_length(attachmentList) > 0)
        {
            for (int i = 0; i < UnityScript.Lang.Extensions.get_length(attachmentList); ++i)
            {
                // attachmentList holds 1-based ids; ids below 1 or beyond either lookup array are
                // skipped without moving the cell, so no gap is left.
                if (attachmentList[i] < 1 || attachmentList[i] > UnityScript.Lang.Extensions.get_length(attachmentTextures) || attachmentList[i] > UnityScript.Lang.Extensions.get_length(attachmentNames))
                    continue;
                
                withinRect = attSquare.Contains(mouse);
                GUI.color = Color.white;
                tmp_01 = c.alpha;
				Color tmp_col = GUI.color;
				tmp_col.a = tmp_02 = tmp_01;
                GUI.color = tmp_col;
				// ScaleToFit keeps the texture's aspect ratio inside the padded icon rectangle.
				GUI.DrawTexture(icon_r, attachmentTextures[attachmentList[i]-1], ScaleMode.ScaleToFit, true);

                // The cell moves right by its width plus 2 px for each icon drawn.
                attSquare.x+=attSquare.width+2 ;
				
                icon_r.x+=attSquare.width;
 
                // A hovered icon marks the control as containing the mouse and makes the
                // attachment's name the tooltip.
                if (withinRect)
                {
                    c.containsMouse = true ;
                    c.tooltip = attachmentNames[attachmentList[i]-1] ;
                }
            }
        }
    }
}
