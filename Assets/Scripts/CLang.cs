/*
 * Holds the game's English interface text as named string constants grouped by screen or feature,
 * with no methods, fields or state. Callers read a value through the type name, such as
 * CLang.STR_MAIN_005. Values containing {0}, {1} and so on are composite-format templates: passed
 * to string.Format, each index needs a matching argument or a FormatException is thrown, while
 * values without braces can be shown as they are. Bracketed six-digit hex tags closed by [-] stay
 * inside the text as colour markup, and \n is a real line feed, so the label that displays a value
 * must handle both. Because every member is const, each value is copied into the calling code when
 * it compiles.
 */
using UnityEngine;

/// <summary>
/// CLang declares only constants, so an instance holds nothing and the values are read through the
/// type name. Names are a section prefix plus a three-digit counter, and the counter is only a
/// label. Constants that share text, such as the several "Not enough Golds." entries, are
/// independent, so editing one leaves the others unchanged. Renaming or removing a constant makes
/// every caller that uses it fail at compile time rather than at run time.
/// </summary>
public class CLang
{
	// Intro Loading Scene
	public const string STR_INTRO_001 = "Checking the version... ({0}%)" ;
	/// <summary>
	/// Takes three arguments: {0} is followed by a literal percent sign, and {1}/{2} print as a
	/// slash-separated pair. For example, 40, 2 and 5 give the first sentence, a line break, then
	/// "40% (2/5)". The % after the brace is plain text, not a format specifier, so the caller
	/// passes only the number.
	/// </summary>
	public const string STR_INTRO_002 = "Communicating with the world...\n{0}% ({1}/{2})" ;
	public const string STR_INTRO_003 = "Tab to Start" ;
	/// <summary>
	/// The ellipsis here is a single Unicode character rather than three dots, so the source file
	/// must stay in an encoding that keeps it, and this text is shorter than the "..." forms used
	/// elsewhere.
	/// </summary>
	public const string STR_INTRO_004 = "Requesting Mobblo ID…" ;
	public const string STR_INTRO_005 = "Please login." ;
	public const string STR_INTRO_006 = "Requesting Mobblo data..." ;
	public const string STR_INTRO_007 = "The world is emerging..." ;
	public const string STR_INTRO_008 = "Opening the dungeons..." ;
	public const string STR_INTRO_009 = "Waking up the heroes..." ;
	/// <summary>
	/// Same wording as STR_INTRO_009 plus a "({0}%)" suffix. This one needs a percentage argument,
	/// while STR_INTRO_009 has no placeholder and passes through string.Format unchanged.
	/// STR_INTRO_001 and STR_INTRO_013 use the same "({0}%)" ending.
	/// </summary>
	public const string STR_INTRO_010 = "Waking up the heroes... ({0}%)" ;
	public const string STR_INTRO_011 = "Requesting the game data..." ;
	public const string STR_INTRO_012 = "Requesting the game account data..." ;
	public const string STR_INTRO_013 = "Creating the world... ({0}%)" ;
	public const string STR_INTRO_014 = "Checking the gears..." ;

	// Main Scene
	public const string STR_MAIN_001 = "Please wait a moment." ;
	/// <summary>
	/// The \n puts a real line feed after "start", so the value always holds two lines. Moving or
	/// removing it changes where the message breaks.
	/// </summary>
	public const string STR_MAIN_002 = "Please form a team to start\nthe adventure." ;
	/// <summary>
	/// [FF8A00] opens a coloured span and [-] closes it, so only the inserted {0} value is
	/// coloured; the parentheses and "Time Left" keep the surrounding colour. Editing this text
	/// should keep the tag and its [-] around the placeholder.
	/// </summary>
	public const string STR_MAIN_003 =  "(Time Left [FF8A00]{0}[-])" ;
	/// <summary>
	/// The trailing space is part of the value: formatting 12 gives "Lv12 ", so text appended after
	/// it is already separated. STR_AREA_016, STR_PLAY_RESULT_005, STR_FRND_010, STR_GM_FRND_008
	/// and STR_AREA_PVP_016 hold the same text under separate names.
	/// </summary>
	public const string STR_MAIN_004 = "Lv{0} " ;
	public const string STR_MAIN_005 = "Not enough Keys." ;

	public const string STR_MAIN_006 = "Gold" ;
	public const string STR_MAIN_007 = "Diamond" ;
	/// <summary>
	/// A bare {0} template returns only the argument's string form, so formatting 1500 gives
	/// "1500". Any grouping or padding must already be in the value passed.
	/// </summary>
	public const string STR_MAIN_008 = "{0}" ;
	public const string STR_MAIN_009 = "Max Level" ;

	/// <summary>
	/// A single argument follows the label, so 7 gives "Player Level 7".
	/// </summary>
	public const string STR_MAIN_010 = "Player Level {0}" ;
	public const string STR_MAIN_011 = "Not enough Golds." ;
	public const string STR_MAIN_012 = "Not enough Diamonds." ;
	public const string STR_MAIN_013 = "Team is not formed. Would you like to form it now?" ;

	// Area Select Scene
	public const string STR_AREA_001 = "Please form a team to enter the dungeon. Would you like to do it now?";
	public const string STR_AREA_002 = "Hero Slots are full. Do you still want to continue?";
	public const string STR_AREA_003 = "Not enough Golds.";
	public const string STR_AREA_004 = "Unoccupied Dungeon";
	public const string STR_AREA_005 = "Not enough Wings.";
	/// <summary>
	/// Two placeholders joined by a literal colon, so two values are required: 3 and 27 give
	/// "Record 3:27". No padding is applied by the template, so how each side looks depends on the
	/// values passed.
	/// </summary>
	public const string STR_AREA_006 = "Record {0}:{1}";
	public const string STR_AREA_007 = "No Record";
	public const string STR_AREA_008 = "Not enough Golds.";
	/// <summary>
	/// Adds a third value after a space, so three arguments are required. STR_AREA_010 uses the
	/// same layout with the label "My Best".
	/// </summary>
	public const string STR_AREA_009 = "Record {0}:{1} {2}";
	public const string STR_AREA_010 = "My Best {0}:{1} {2}";
	public const string STR_AREA_011 = "Select the boost items.";
	/// <summary>
	/// The three \n escapes produce four lines, the second of them empty, which leaves a blank line
	/// between "Congratulation!" and the two-line body.
	/// </summary>
	public const string STR_AREA_012 = "Congratulation!\n\nThe max level reward has been\nsent to your mail box.";
	public const string STR_AREA_013 = "Crystals are full. Do you still want to continue?";
	public const string STR_AREA_014 = "Hero slot and Crystals are full. \nDo you still want to continue?";
	/// <summary>
	/// One argument after the word, so 4 gives "Region 4".
	/// </summary>
	public const string STR_AREA_015 = "Region {0}";
	public const string STR_AREA_016 = "Lv{0} ";
	public const string STR_AREA_017 = "Not enough Time Zone Tickets." ;

	// TEAM MANAGER
	public const string STR_TEAM_MNGR_001 = "My Heroes {0}/{1}";
	public const string STR_TEAM_MNGR_002 = "Please form a team\nbefore you start.";
	public const string STR_TEAM_MNGR_003 = "Lv{0}" ;

	// BONUS ITEM
	public const string STR_BONUS_001 = "You got the item!";

	// HERO ENCHANT
	public const string STR_HERO_ENCH_001 = "{0} Hero Upgrade." ;
	public const string STR_HERO_ENCH_002 = "Upgrade Successful!" ;
	public const string STR_HERO_ENCH_003 = "Upgrade Fail..." ;
	public const string STR_HERO_ENCH_005 = "Not enough Golds.";
	/// <summary>
	/// The hero count is written into the text rather than passed as an argument, so the message
	/// reads the same whatever limit the calling code checks. STR_HERO_COMP_002 repeats the same
	/// figure separately.
	/// </summary>
	public const string STR_HERO_ENCH_006 = "4 or more heroes should remain\nin the inventory to start the hero upgrade." ;
	public const string STR_HERO_ENCH_007 = "Maximum Upgrade Reached.";
	public const string STR_HERO_ENCH_008 = "Please choose your offerings.";
	/// <summary>
	/// The placeholders appear as {1} then {0}, so argument 0 is the region and argument 1 is the
	/// dungeon. string.Format(STR_HERO_ENCH_009, 2, 5) reads "...the dungeon 5 in region 2.", and
	/// swapping the caller's arguments swaps the numbers in the sentence. STR_HERO_ACT_001 and
	/// STR_HERO_EQMT_011 use the same argument order.
	/// </summary>
	public const string STR_HERO_ENCH_009 = "Usable after finishing\nthe dungeon {1} in region {0}." ;
	public const string STR_HERO_ENCH_010 = "Maximum Upgrade Reached.";

	// HERO FUSION
	public const string STR_HERO_COMP_001 = "Only fully upgraded level 30\nheroes can be fused.";
	public const string STR_HERO_COMP_002 = "4 or more heroes should remain\nin the inventory to do the fusion.";
	public const string STR_HERO_COMP_003 = "Tier 7 heroes cannot be fused.";
	public const string STR_HERO_COMP_004 = "Please choose the hero to fuse.";
	public const string STR_HERO_COMP_005 = "Not enough Golds.";
	public const string STR_HERO_COMP_006 = "Please dismiss the hero from the team first.";
	public const string STR_HERO_COMP_007 = "Please dismiss the hero from Arena first.";
	public const string STR_HERO_COMP_008 = "This hero is in a team or Arena. Do you still want to continue?";
	public const string STR_HERO_COMP_009 = "Proceed to the fusion?";

	// HERO JEWEL
	public const string STR_HERO_JWL_001 = "There are no Crystals in possession." ;
	/// <summary>
	/// Two arguments, the item first and the gold amount second: "A" and 300 give "A sold for 300
	/// Golds.".
	/// </summary>
	public const string STR_HERO_JWL_002 = "{0} sold for {1} Golds." ;

	// HERO JEWEL COMPOSE
	public const string STR_HERO_JWL_COMP_001 = "Not enough Crystals." ;

	// HERO SELL
	public const string STR_HERO_SELL_001 = "Please dismiss the hero from the team.";
	public const string STR_HERO_SELL_002 = "The last 3 heroes cannot be sold.";
	public const string STR_HERO_SELL_003 = "The hero is sold for {0} Golds.";
	/// <summary>
	/// The hero name is argument 0 and the price argument 1; the \n breaks the question after the
	/// name, so "X" and 500 give "Sell the hero X", then "for 500 Golds?" on the next line.
	/// </summary>
	public const string STR_HERO_SELL_004 = "Sell the hero {0}\nfor {1} Golds?";
	public const string STR_HERO_SELL_005 = "The hero in Arena cannot be sold.";
	/// <summary>
	/// Uses the same argument order as STR_HERO_SELL_004, name then price, spread over three lines,
	/// so both texts accept identical arguments.
	/// </summary>
	public const string STR_HERO_SELL_006 = "The hero is in a team or Arena.\nDo you still want to sell {0} for\n{1} Golds?";

	// HERO ACTIVE ITEM
	public const string STR_HERO_ACT_001 = "Usable after finishing\nthe dungeon {1}  in region {0}." ;
	public const string STR_HERO_ACT_002 = "Not enough Diamonds.";

	// HERO EQUIPMENT
	public const string STR_HERO_EQMT_001 = "No Gears";
	/// <summary>
	/// The plus sign is literal text, so 12 gives "Pow +12". A negative argument keeps its own
	/// minus sign after the plus, as in "Pow +-3". STR_HERO_EQMT_003 and STR_HERO_EQMT_004 follow
	/// the same pattern.
	/// </summary>
	public const string STR_HERO_EQMT_002 = "Pow +{0}";
	public const string STR_HERO_EQMT_003 = "Def +{0}";
	public const string STR_HERO_EQMT_004 = "HP +{0}";
	/// <summary>
	/// The x is literal text before the count, so 3 gives "x3 Forge".
	/// </summary>
	public const string STR_HERO_EQMT_005 = "x{0} Forge" ;
	public const string STR_HERO_EQMT_006 = "Not enough Crystals.";
	public const string STR_HERO_EQMT_007 = "Not enough Golds.";
	/// <summary>
	/// The limit of two parts is fixed text, not an argument.
	/// </summary>
	public const string STR_HERO_EQMT_008 = "Only up to 2 gear parts can be locked.";
	/// <summary>
	/// The diamond cost is the only argument and opens the text, which then runs over three more
	/// lines and ends in a question.
	/// </summary>
	public const string STR_HERO_EQMT_009 = "{0} Diamonds are required\nto lock the gears.\nDo you continue?" ;
	public const string STR_HERO_EQMT_010 = "You have no gears equipped." ;
	public const string STR_HERO_EQMT_011 = "Usable after finishing\nthe dungeon {1} in region {0}.";

	// PLAY RESULT
	public const string STR_PLAY_RESULT_001 = "The Hero Slots are full. Sending to your mailbox.";
	public const string STR_PLAY_RESULT_002 = "Crystals are full.\nDo you still want to continue?" ;
	public const string STR_PLAY_RESULT_003 = "The Hero Slots and Crystals are\nfull. Do you want to continue?" ;
	public const string STR_PLAY_RESULT_004 = "The Hero Slots are full.\nDo you continue?" ;
	public const string STR_PLAY_RESULT_005 = "Lv{0} " ;
	/// <summary>
	/// Two colour spans: [E50000] wraps the amount and [FF9E10] wraps "Diamonds", and each [-]
	/// follows the span it ends. Editing the text should keep each tag paired with its own [-].
	/// </summary>
	public const string STR_PLAY_RESULT_006 = "[E50000]{0}[-] [FF9E10]Diamonds[-] has been sent to the mailbox.";
	/// <summary>
	/// The maximum is the only argument and the only coloured part; STR_PLAY_RESULT_008 uses the
	/// same layout for Crystals.
	/// </summary>
	public const string STR_PLAY_RESULT_007 = "Max Comrade Tickets : [E50000]{0}[-]" ;
	public const string STR_PLAY_RESULT_008 = "Max Crystals : [E50000]{0}[-]" ;
	public const string STR_PLAY_RESULT_009 = "Time Zone Tickets are full. Sending to the mailbox.";
	/// <summary>
	/// The three key lines share one layout with a single count argument after the key name, so 2
	/// gives "Gold Key 2".
	/// </summary>
	public const string STR_PLAY_RESULT_010 = "Gold Key {0}" ;
	public const string STR_PLAY_RESULT_011 = "Silver Key {0}" ;
	public const string STR_PLAY_RESULT_012 = "Bronze Key {0}" ;
	public const string STR_PLAY_RESULT_013 = "Better luck next time..." ;

	// SHOP
	public const string STR_SHOP_001 = "Buy" ;
	/// <summary>
	/// STR_SHOP_001 to STR_SHOP_003 hold the same "Buy" text under separate names, so any one can
	/// change without affecting the others.
	/// </summary>
	public const string STR_SHOP_002 = "Buy" ;
	public const string STR_SHOP_003 = "Buy" ;
	public const string STR_SHOP_004 = "(Max Wings: {0})" ;
	public const string STR_SHOP_005 = "(Max Hero Slots: {0})" ;
	public const string STR_SHOP_006 = "(Maxed)" ;
	/// <summary>
	/// Owned amount is argument 0 and the maximum argument 1: 4 and 10 give "(Own:4 / Max:10)".
	/// </summary>
	public const string STR_SHOP_007 = "(Own:{0} / Max:{1})";

	// SHOP SELECT 1
	public const string STR_SHOP_SEL1_001 = "The Hero Slots are full." ;
	public const string STR_SHOP_SEL1_002 = "Not enough Social Points." ;
	public const string STR_SHOP_SEL1_003 = "Not enough Crystals.";

	// SHOP SELECT 2
	public const string STR_SHOP_SEL2_001 = "Not enough Diamonds." ;
	/// <summary>
	/// The amount is inserted before the unit word; STR_SHOP_SEL3_002, STR_SHOP_SEL5_002 and
	/// STR_SHOP_SEL6_001 follow the same pattern for other items.
	/// </summary>
	public const string STR_SHOP_SEL2_002 = "Purchased {0} Golds.";

	// SHOP SELECT 3
	public const string STR_SHOP_SEL3_001 = "Not enough Diamonds.";
	public const string STR_SHOP_SEL3_002 = "Purchased {0} Wings.";
	public const string STR_SHOP_SEL3_003 = "Not enough Social Points.";

	// SHOP SELECT 4
	public const string STR_SHOP_SEL4_001 = "Not enough Diamonds.";
	public const string STR_SHOP_SEL4_002 = "Maximum capacity reached.";
	public const string STR_SHOP_SEL4_003 = "Maxed";
	public const string STR_SHOP_SEL4_004 = "The maximum Wings capacity increased.";
	public const string STR_SHOP_SEL4_005 = "The maximum Hero Slots have been increased.";
	public const string STR_SHOP_SEL4_006 = "EXP bonus is now active.";
	public const string STR_SHOP_SEL4_007 = "Not enough Diamonds.";

	// SHOP SELECT 5
	public const string STR_SHOP_SEL5_001 = "Not enough Social Points.";
	public const string STR_SHOP_SEL5_002 = "Purchased {0} Crystals.";
	public const string STR_SHOP_SEL5_003 = "Crystals are full. Unable to purchase more.";
	public const string STR_SHOP_SEL5_004 = "Not enough Diamonds.";

	// SHOP SELECT 6
	public const string STR_SHOP_SEL6_001 = "{0} Diamonds purchased.";

	// NICK
	public const string STR_NICK_001 = "Enter between 2~14 letters." ;
	public const string STR_NICK_002 = "Please pick something more fancy." ;

	// GAME
	public const string STR_GAME_001 = "Not enough Wings.";
	public const string STR_GAME_002 = "Not enough Golds.";
	public const string STR_GAME_003 = "Not enough Diamonds.";
	public const string STR_GAME_004 = "Failed" ;
	public const string STR_GAME_005 = "Success!" ;

	public const string STR_GAME_006 = "The 1st dungeon.";
	public const string STR_GAME_007 = "The last dungeon.";
	public const string STR_GAME_008 = "The reward is granted!";
	public const string STR_GAME_009 = "Not enough Diamonds.";

	// POST
	public const string STR_POST_001 = "(x{0})" ;
	public const string STR_POST_002 = "Sent from : {0}" ;
	/// <summary>
	/// STR_POST_003 to STR_POST_006 each end in a space. Concatenating the pieces for 1 day, 5
	/// hours and 30 minutes, then STR_POST_007, gives "1D 5H 30M Left".
	/// </summary>
	public const string STR_POST_003 = "{0}D " ;
	public const string STR_POST_004 = "{0}H " ;
	public const string STR_POST_005 = "{0}M " ;
	public const string STR_POST_006 = "{0}S " ;
	public const string STR_POST_007 = "Left" ;
	/// <summary>
	/// Fixed text with no placeholder, so it carries no amount of time.
	/// </summary>
	public const string STR_POST_008 = "< 1 Min" ;
	public const string STR_POST_009 = "Expired" ;
	public const string STR_POST_010 = "Social Points are full." ;
	public const string STR_POST_011 = "Hero Slots are full." ;
	public const string STR_POST_012 = "Crystals are full." ;
	public const string STR_POST_013 = "Time Zone Tickets are full.";

	// Fever Mode Select
	public const string STR_FVR_001 = "Start" ;

	// Fever Mode Puzzle
	public const string STR_FVR_002 = "Red Stone" ;
	public const string STR_FVR_003 = "Green Stone" ;
	public const string STR_FVR_004 = "Yellow Stone" ;
	public const string STR_FVR_005 = "Low" ;
	public const string STR_FVR_006 = "Mid" ;
	public const string STR_FVR_007 = "High" ;
	public const string STR_FVR_008 = "No Record" ;

	// FRIENDS
	public const string STR_FRND_001 = "My Daily Social Points : {0}";
	public const string STR_FRND_002 = "Friends : {0}";
	public const string STR_FRND_003 = "My Daily Invites : {0}";
	public const string STR_FRND_004 = "The Social Point has been sent.";
	public const string STR_FRND_005 = "The account doesn't exist.";
	public const string STR_FRND_006 = "No more Social Points to send today.";
	public const string STR_FRND_007 = "The invitation has been sent.";
	public const string STR_FRND_008 = "No more invites to send today.";
	public const string STR_FRND_009 = "My Comrade Ticket : {0}";
	public const string STR_FRND_010 = "Lv{0} ";

	// ACHIEVEMENT
	public const string STR_ACHV_001 = "In progress : {0}" ;
	public const string STR_ACHV_002 = "Quest Reward received." ;
	public const string STR_ACHV_003 = "Expired. Unable to receive." ;
	public const string STR_ACHV_004 = "Failed to receive the rewards." ;
	public const string STR_ACHV_005 = "Crystals are full." ;
	public const string STR_ACHV_006 = "Social Points are full." ;

	// DEFENCE
	public const string STR_DEF_001 = "Start" ;		// 시작
	public const string STR_DEF_002 = "Defense Success" ;		// 디펜스 성공
	public const string STR_DEF_003 = "Defense Failed" ;		// 디펜스 실패

	// TUTORIAL
	public const string STR_TUTO_001 = "Welcome to FLYFF All Stars! Let us begin with a tutorial session to " +
										"prepare your adventure." ;
	public const string STR_TUTO_002 = "Defeat all monsters." ;
	public const string STR_TUTO_003 = "Defeat all monsters to activate the portal!";
	public const string STR_TUTO_004 = "Master, wake up!! I am your genie and I will re-vitalize your life." ;
	public const string STR_TUTO_005 = "Now you are ready for the true adventure. Check your mailbox to receive my gifts for you." ;
	public const string STR_TUTO_006 = "You are on your own now. Collect powerful heroes throughout your adventure!" ;
	public const string STR_TUTO_007 = "You may activate the fever mode that crushes all the enemy around you for a limited amount of time! Charge forward!" ;

	/// <summary>
	/// The leading [6A3409] tag sets the colour from the start of the line, and each [E50000]...[-]
	/// pair inside highlights one phrase. In these strings the leading tag has no [-] of its own.
	/// </summary>
	public const string STR_TUTO2_001 = "[6A3409]Hi there! I am Batty, your game guide. Welcome to the world of [E50000]FLYFF All Stars[-]!" ;
	public const string STR_TUTO2_002 = "[6A3409]I will teach you the [E50000]basics[-]. Please follow my instructions!" ;
	public const string STR_TUTO2_003 = "[6A3409]Shall we [E50000]move[-] first? Tap the place you want to move to." ;
	/// <summary>
	/// Instruction prompts like this one carry no colour tags, unlike the dialogue lines around
	/// them.
	/// </summary>
	public const string STR_TUTO2_004 = "Tap the place indicated." ;
	public const string STR_TUTO2_006 = "[6A3409]A monster! [E50000]Tap[-] it to attack. Try it now!" ;
	public const string STR_TUTO2_007 = "Tap the monster to attack." ;
	public const string STR_TUTO2_010 = "[6A3409]Tap the [E50000]normal attack button[-] below to target the nearest monster and attack it. Try it now." ;
	public const string STR_TUTO2_011 = "Tap the normal attack button to attack the monsters." ;
	public const string STR_TUTO2_013 = "[6A3409]Oh no, there are too many of them. Let's use the hero's powerful [E50000]skill[-]." ;
	public const string STR_TUTO2_014 = "Tap the skill button." ;
	public const string STR_TUTO2_017 = "[6A3409]Great job! If the control is too difficult, just tap the big [E50000]easy button[-] at the bottom of the screen." ;
	public const string STR_TUTO2_018 = "[6A3409]The combat training is over. Shall we revise the basics one more time?" ;
	/// <summary>
	/// This line starts with a highlighted span and only then opens [6A3409], so "Tag" is coloured
	/// before the base colour applies.
	/// </summary>
	public const string STR_TUTO2_019 = "[E50000]Tag[-] [6A3409]with other heroes so the wounded hero can heal over time." ;
	public const string STR_TUTO2_020 = "Tap to tag with another hero." ;
	public const string STR_TUTO2_023 = "[6A3409]Well Done! It's the time to get real now. Let's get into that [E50000]portal[-]." ;
	public const string STR_TUTO2_024 = "Enter the portal," ;

	public const string STR_TUTO3_001 = "[6A3409]Welcome back! Let's learn about the [E50000]auto-combat[-].";
	public const string STR_TUTO3_002 = "[6A3409]The auto-combat allows [E50000]auto movement[-] and [E50000]auto normal attack[-].";
	public const string STR_TUTO3_003 = "Defeat all monsters." ;
	public const string STR_TUTO3_004 = "[6A3409]Great job. I am impressed. I believe you are ready for the real adventure.";
	public const string STR_TUTO3_005 = "[6A3409]I have provided a few heroes for you to get started. Hopefully you can make good out of them. Good luck!";

	public const string STR_TUTO_010 = "[ffb413]Tag Character[-]";
	public const string STR_TUTO_011 = "[ffb413]Character's Skill[-]";
	public const string STR_TUTO_012 = "[ffb413]Active Items[-]";
	public const string STR_TUTO_013 = "Tap! Tap!" ;
	public const string STR_TUTO_014 = "Try!" ;

	// HERO ENCH TUTORIAL
	public const string STR_ENCH_TUTO_000 = "[FBD128]\"Hero Upgrade\"[-] tutorial is in progress." ;
	public const string STR_ENCH_TUTO_001 = "[6A3409]Let's learn how to [E50000]upgrade[-] the heroes to make them stronger. Shall we begin?" ;
	public const string STR_ENCH_TUTO_002 = "Tap the Team button." ;
	public const string STR_ENCH_TUTO_003 = "Select the hero to upgrade." ;
	public const string STR_ENCH_TUTO_004 = "Tab the Upgrade button." ;
	public const string STR_ENCH_TUTO_005 = "[6A3409]One or more heroes are required as [E50000]offerings[-] to upgrade the selected hero." ;
	public const string STR_ENCH_TUTO_006 = "[6A3409]The number of the grey stars represents [E50000]the upgrade cap.[-] for the hero. Now, let's choose the offerings." ;
	public const string STR_ENCH_TUTO_007 = "Choose the offerings." ;
	public const string STR_ENCH_TUTO_008 = "[6A3409]The [E50000]success rate[-] has increased. The rate increases by more when a better hero is offered. Let's continue." ;
	public const string STR_ENCH_TUTO_009 = "Tap the upgrade button." ;
	public const string STR_ENCH_TUTO_010 = "[6A3409]When successful, A grey star will turn into a [E50000]yellow[-] star. Test your luck with the hero upgrade system." ;

	// HERO COMP TUTORIAL
	public const string STR_COMP_TUTO_000 = "[FBD128]\"Hero Fusion\"[-] tutorial is in progress." ;
	public const string STR_COMP_TUTO_001 = "[6A3409]Let's learn how to [E50000]fuse[-] two heroes and summon a stronger hero. Excited? Hehe, let's begin~!" ;
	public const string STR_COMP_TUTO_002 = "Tap Team button." ;
	public const string STR_COMP_TUTO_003 = "Select the hero to fuse." ;
	public const string STR_COMP_TUTO_004 = "Tap the Fusion button." ;
	public const string STR_COMP_TUTO_005 = "[6A3409]The fusion requires [E50000]two[-] [E50000]fully upgraded heroes[-] from the [E50000]same tier[-] bracket." ;
	public const string STR_COMP_TUTO_006 = "[6A3409]In addition, they need to be [E50000]level 30[-]. Now, let's choose another hero to fuse." ;
	public const string STR_COMP_TUTO_007 = "Choose the hero to fuse." ;
	public const string STR_COMP_TUTO_008 = "[6A3409]Fusion is [E50000]free[-] and it never fails. Please tap Fusion button." ;
	public const string STR_COMP_TUTO_009 = "Tab the Fuse button." ;
	public const string STR_COMP_TUTO_010 = "[6A3409]The fusion grants a new random [E50000]hero[-] in the next tier bracket. Aim for the highest tier heroes and become the master of the strongests!" ;

	// HERO EQMT TUTORIAL
	public const string STR_EQMT_TUTO_000 = "[FBD128]\"Forge Gears\"[-] tutorial is in progress." ;
	public const string STR_EQMT_TUTO_001 = "[6A3409]Let's learn how to [E50000]forge[-] powerful gears for your heroes. Shall we?" ;
	public const string STR_EQMT_TUTO_002 = "Tap the Team button." ;
	public const string STR_EQMT_TUTO_003 = "Select a hero." ;
	public const string STR_EQMT_TUTO_004 = "Tap the Forge button." ;
	public const string STR_EQMT_TUTO_005 = "[6A3409]The forging requires a different amount of [E50000]Crystals[-] depending on the selected hero's tier." ;
	public const string STR_EQMT_TUTO_006 = "Tap Forge button." ;
	public const string STR_EQMT_TUTO_007 = "[6A3409]How lucky! A legendary shield with bonus options has been forged. As you see, [E50000]three parts[-] are forged at the same time." ;
	public const string STR_EQMT_TUTO_008 = "[6A3409]You can preserve the part you want by [E50000]locking[-] it. However, this requires Golds." ;
	public const string STR_EQMT_TUTO_009 = "[6A3409]Let's keep the shield and forge the other parts again. Tap the [E50000]lock[-] above the shield." ;
	public const string STR_EQMT_TUTO_010 = "Tap Lock button." ;
	public const string STR_EQMT_TUTO_011 = "Tap Forge button." ;
	public const string STR_EQMT_TUTO_012 = "[6A3409]You see? The new gears have replaced the old ones. Empower your heroes with the best [E50000]legendary gears[-] in the game!" ;

	/// <summary>
	/// The space after [6A3409] is part of the value, so the visible text starts with a space
	/// before the highlighted phrase; STR_SHOP_GUIDE_003 does the same.
	/// </summary>
	public const string STR_ACT_GUIDE_001 = "[6A3409] [E50000]Active skills[-] can be improved via upgrades.";
	public const string STR_ACT_GUIDE_002 = "[6A3409]The [E50000]upgrades[-] are constrained by the player's level. You can use Diamonds to bypass this.";
	public const string STR_ACT_GUIDE_003 = "[6A3409]Active skills must be [E50000]selected[-] in the [E50000]hero info[-] screen in order to be used.";

	public const string STR_SHOP_GUIDE_001 = "[6A3409]You can summon [E50000]premium heroes[-] using Diamonds or summon normal heroes using Social Points from the store.";
	public const string STR_SHOP_GUIDE_002 = "[6A3409]Other useful items like [E50000]EXP boosts[-] and [E50000]Hero Slots extension[-] are also available in the store.";
	public const string STR_SHOP_GUIDE_003 = "[6A3409] [E50000]Wings[-], [E50000]Golds[-], [E50000]Crystals[-] and [E50000]Diamonds[-] are for sale as well. Spend wise and save you time~!";

	public const string STR_DGN_GUIDE_001 = "[6A3409]Welcome to the world map of FLYFF All Stars. Each [E50000]region[-] consists of many dungeons that progressively get difficult.";
	public const string STR_DGN_GUIDE_002 = "[6A3409]It won't be easy but if you remember the basics and you will make it through. Now, let's [E50000]enter[-] a dungeon.";

	// COMMON ERROR
	public const string STR_ERR_001 = "Connection Lost. Reconnect?" ;

	// Game Effects
	public const string STR_EFF_001 = "[FF3C00]Pow Down![-]" ;			// 상대편은 POW 스텟이 다운.
	public const string STR_EFF_002 = "[FF3C00]Def Down![-]" ;			// 상대편은 DEF 스텟이 다운.
	public const string STR_EFF_003 = "[FF3C00]Atk Spd Down![-]" ;		// 상대편 Atk Speed 가 다운.
	public const string STR_EFF_004 = "[FF3C00]Mov Spd Down![-]" ;		// 상대편 Mov Speed 가 다운.
	public const string STR_EFF_005 = "[FF3C00]Shock![-]" ;
	public const string STR_EFF_006 = "[FF3C00]Fear![-]" ;
	public const string STR_EFF_007 = "[FF3C00]Stunned![-]" ;
	public const string STR_EFF_008 = "[FF3C00]Frozen![-]" ;
	public const string STR_EFF_009 = "[FF3C00]Poison![-]" ;			// 체력에 꾸준히 데미지를 받는 액션.
	public const string STR_EFF_010 = "[FF3C00]Burn![-]" ;				// 체력에 꾸준히 데미지를 받는 액션.
	public const string STR_EFF_011 = "[FF3C00]Bleed![-]" ;				// 체력에 꾸준히 데미지를 받는 액션.

	public const string STR_EFF_012 = "[00EA37]Pow Up![-]" ;
	public const string STR_EFF_013 = "[00EA37]Crit Up![-]" ;
	public const string STR_EFF_014 = "[00EA37]Def Up![-]" ;
	public const string STR_EFF_015 = "[00EA37]Atk Spd Up![-]" ;
	public const string STR_EFF_016 = "[00EA37]Mov Spd Up![-]" ;
	public const string STR_EFF_017 = "[00EA37]Invincible![-]" ;		// 무적.
	public const string STR_EFF_018 = "[00EA37]HP Recovery![-]" ;		// HP 회복.
	public const string STR_EFF_019 = "[00EA37]Reset Skill CD![-]" ;	// SKILL 리셋.
	public const string STR_EFF_020 = "[00EA37]Reset Tag CD![-]" ;		// TAG 리셋.
	public const string STR_EFF_021 = "[00EA37]Remove Debuffs![-]" ;	// DEBUFF 리셋.

	public const string STR_EFF_022 = "[FFA200]Fever![-]";				// FEVER 발동
	public const string STR_EFF_023 = "[FFA200]Gold![-]";				// GOLD 획득
	public const string STR_EFF_024 = "[FFA200]Crystal![-]";			// CRYSTAL 획득
	public const string STR_EFF_025 = "[FFA200]Diamond![-]";			// DIAMOND 획득
	public const string STR_EFF_026 = "[FFA200]Gold Key![-]";			// GOLD 열쇠 획득
	public const string STR_EFF_027 = "[FFA200]Silver Key![-]";			// Silver 열쇠 획득
	public const string STR_EFF_028 = "[FFA200]Bronze Key![-]";			// BRONZE 열쇠 획득
	public const string STR_EFF_029 = "[FFF800]BONUS TIME![-]";			// BONUS TIME

	// GAME MANAGER
	public const string STR_GM_FRND_001 = "A friend has been added." ;
	public const string STR_GM_FRND_002 = "Your friend list is full." ;
	public const string STR_GM_FRND_003 = "Already in the friend list." ;
	public const string STR_GM_FRND_004 = "Removed from the friend list." ;
	/// <summary>
	/// {0} sits before the word "ago", so any duration string passed in reads as "Last Login: 2
	/// days ago" for the argument "2 days".
	/// </summary>
	public const string STR_GM_FRND_005 = "Last Login: {0} ago" ;
	public const string STR_GM_FRND_006 = "You cannot add yourself in the friends list." ;
	public const string STR_GM_FRND_007 = "The friend is not ready to participate in Arena." ;
	public const string STR_GM_FRND_008 = "Lv{0} ";
	public const string STR_GM_FRND_009 = "{0}";
	public const string STR_GM_FRND_010 = "The Comrade hero is not available." ;
	public const string STR_GM_FRND_011 = "You friend has no team formed." ;
	public const string STR_GM_FRND_012 = "No more Comrade Ticket." ;
	public const string STR_GM_FRND_013 = "The friend cannot receive more supports.";
	public const string STR_GM_FRND_014 = "No more Comrade Ticket.";
	public const string STR_GM_FRND_015 = "No more Comrade heroes to summon today.";
	public const string STR_GM_FRND_016 = "My Comrades {0}";
	/// <summary>
	/// The name argument sits in the middle of the question, so "X" gives "Would you like to delete
	/// X from the list?".
	/// </summary>
	public const string STR_GM_FRND_017 = "Would you like to delete {0} from the list?";
	public const string STR_GM_FRND_018 = "Please form Arena team to participate.";

	// FRIEND PVP
	public const string STR_FRND_PVP_001 = "[FFD250]Win[-]";
	public const string STR_FRND_PVP_002 = "[FF0000]Lose[-]";
	public const string STR_FRND_PVP_003 = "[FF9E10]Victory[-]";
	public const string STR_FRND_PVP_004 = "[DA0707]Defeated[-]";

	// AREAPVP
	public const string STR_AREA_PVP_001 = "{0}";
	public const string STR_AREA_PVP_002 = "{0}";
	public const string STR_AREA_PVP_003 = "{0}";
	public const string STR_AREA_PVP_004 = "{0}";
	public const string STR_AREA_PVP_005 = "{0}";
	public const string STR_AREA_PVP_006 = "Choose the boost items.";
	public const string STR_AREA_PVP_007 = "Please form your Arena team.";
	public const string STR_AREA_PVP_008 = "{0}";
	public const string STR_AREA_PVP_009 = "0";
	public const string STR_AREA_PVP_010 = "Unable to find an opponent. Please try again later.";
	/// <summary>
	/// The entry cost of 1 Diamond is literal text, not an argument.
	/// </summary>
	public const string STR_AREA_PVP_011 = "Not enough Arena Tickets. Spend 1 Diamond to enter?";
	public const string STR_AREA_PVP_012 = "Not enough Diamonds.";
	/// <summary>
	/// The star character is non-ASCII and sits inside the [FFC422] span just before {0}, so 5
	/// shows a highlighted "★5"; the file encoding must keep the star.
	/// </summary>
	public const string STR_AREA_PVP_013 = "Only [FFC422]★{0}[-] or lower tier heroes can participate.";
	/// <summary>
	/// The argument comes before "Arena", so "X" gives "X Arena".
	/// </summary>
	public const string STR_AREA_PVP_014 = "{0} Arena";
	/// <summary>
	/// The day and hours are literal text with no placeholder, so the schedule shown changes only
	/// if this value is edited.
	/// </summary>
	public const string STR_AREA_PVP_015 = "Arena is closed every Sunday between 17:30 and 18:30 due to maintenance.";
	public const string STR_AREA_PVP_016 = "Lv{0} ";

	/// <summary>
	/// Plain label with no placeholder or colour markup, outside any section heading.
	/// </summary>
	public const string STR_FREE_001 = "Re-Try";
}
