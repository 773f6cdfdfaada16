/// <summary>
/// A level table in which GetLevel maps a chapter and level number to an environment string, a
/// content string and three move counts. The content is a space-separated token list that the
/// ReadConfig methods parse into balls, vortices and board cells, and environment characters 1 and
/// 2 give the board size. In every entry optimal is no more than star3, and star3 is no more than
/// star2.
/// </summary>
public struct LevelInfo 
{
    /// <summary>
    /// It is read one character at a time through Tools.ToNum: index 1 is the board width xx and
    /// index 2 the depth zz. The ReadConfig methods shown read no other index.
    /// </summary>
    public string environment;
    /// <summary>
    /// A token starting with 1 to 8 is a ball: the first character picks a slot in the number map,
    /// the next two give column and row, and two more, if present, place its vortex. Tokens
    /// starting with w, g, h or i paint cells, using three characters for one cell or five for a
    /// rectangle of columns and rows.
    /// </summary>
    public string content;
    /// <summary>
    /// It is never above star3; for example, chapter 0 level 8 has 14 against 15.
    /// </summary>
    public int optimal;
    /// <summary>
    /// It lies between optimal and star2 in every entry, and chapter 2 level 8 has all three equal
    /// at 18.
    /// </summary>
    public int star3;
    /// <summary>
    /// This is the largest of the three counts in every entry, as in 5, 5, 7 for chapter 0 level 0.
    /// </summary>
    public int star2;

    public static LevelInfo GetLevel(int chapter, int level)
    {
        // Chapters 0, 1 and 2 each have a table; any other chapter number, including a negative
        // one, falls to the last else branch.
        if (chapter == 0)
        {
            // Levels 0 to 13 are listed, and any other level number, including a negative one,
            // gets the discard arm's entry.
            return level switch
            {
                0 => new LevelInfo() { environment = "A66", content = "11434 24424", optimal = 5, star3 = 5, star2 = 7 },
                1 => new LevelInfo() { environment = "A66", content = "11122 814 841", optimal = 6, star3 = 6, star2 = 8 },
                2 => new LevelInfo() { environment = "A66", content = "13232 21424 34143", optimal = 9, star3 = 9, star2 = 12 },
                3 => new LevelInfo() { environment = "A66", content = "11424 24443 34131 41112", optimal = 10, star3 = 10, star2 = 15 },
                4 => new LevelInfo() { environment = "A66", content = "11423 21113 34424 44132", optimal = 12, star3 = 12, star2 = 15 },
                5 => new LevelInfo() { environment = "A66", content = "11212 21423 33434", optimal = 10, star3 = 10, star2 = 13 },
                6 => new LevelInfo() { environment = "A66", content = "11423 24433 34132 41122", optimal = 13, star3 = 13, star2 = 18 },
                7 => new LevelInfo() { environment = "A77", content = "11533 811 855", optimal = 12, star3 = 12, star2 = 15 },
                8 => new LevelInfo() { environment = "A77", content = "12334 23423 34242 43333", optimal = 14, star3 = 15, star2 = 18 },
                9 => new LevelInfo() { environment = "A88z", content = "12545 25232 35553 42224 811", optimal = 10, star3 = 10, star2 = 13 },
                10 => new LevelInfo() { environment = "A88z", content = "11615 24343 36162 43434", optimal = 13, star3 = 13, star2 = 16 },
                11 => new LevelInfo() { environment = "A88z", content = "11615 22424 33333 44242 56151", optimal = 18, star3 = 19, star2 = 25 },
                12 => new LevelInfo() { environment = "A99z", content = "13232 24343 35454 46565 51726 871", optimal = 18, star3 = 19, star2 = 25 },
                13 => new LevelInfo() { environment = "A99z", content = "11133 22323 33232 44545 55454 67766", optimal = 21, star3 = 22, star2 = 27 },
                _ => new LevelInfo() { environment = "A55", content = "11322 22321 33312 41211 52232 63233 71123 821", optimal = 20, star3 = 21, star2 = 30 },
            };
        }
        else if (chapter == 1)
        {
            // Read as MainGameB reads them, g opens ground, h makes dirt, and w or any uncovered
            // cell becomes a wall. Later tokens overwrite earlier ones.
            return level switch
            {
                0 => new LevelInfo() { environment = "B69", content = "g1316 g45 g46 g17 h14 11733 816", optimal = 12, star3 = 12, star2 = 15 },
                1 => new LevelInfo() { environment = "B69", content = "g11 g1222 g1333 g1444 g1355 g1266 g17 11724 811 816", optimal = 9, star3 = 9, star2 = 12 },
                2 => new LevelInfo() { environment = "B77", content = "g2512 g1545 g11 g13 g43 h41 h45 11311 21113 814 815", optimal = 28, star3 = 28, star2 = 35 },
                3 => new LevelInfo() { environment = "B88", content = "g1611 g1522 g1433 g1344 g1255 g16 11623 26132 811", optimal = 15, star3 = 15, star2 = 20 },
                4 => new LevelInfo() { environment = "B88", content = "g1616 h25 h52 11625 23434 34343 46152", optimal = 13, star3 = 13, star2 = 18 },
                5 => new LevelInfo() { environment = "B77", content = "g1515 h22 h44 13243 24332 32424 833", optimal = 16, star3 = 16, star2 = 20 },
                6 => new LevelInfo() { environment = "B99", content = "g41 g3522 g2633 g1744 g2655 g3566 g47 11444 844 847", optimal = 12, star3 = 12, star2 = 16 },
                7 => new LevelInfo() { environment = "B99", content = "g1717 w1267 w15 w24 w5757 w73 h55 13135 25153 841", optimal = 14, star3 = 14, star2 = 18 },
                8 => new LevelInfo() { environment = "B77", content = "g1515 w33 h42 h24 11122 25142 35544 41524", optimal = 20, star3 = 20, star2 = 25 },
                9 => new LevelInfo() { environment = "B79", content = "g1517 h32 h34 h36 15132 21123 35736 41725", optimal = 21, star3 = 21, star2 = 25 },
                10 => new LevelInfo() { environment = "B79", content = "g1517 h15 h43 h46 12124 24145 33136 851", optimal = 19, star3 = 20, star2 = 25 },
                11 => new LevelInfo() { environment = "B77", content = "g1515 h32 h42 h43 13132 21323 33534 45343", optimal = 21, star3 = 22, star2 = 27 },
                12 => new LevelInfo() { environment = "B88", content = "g1616 11626 26162 33434 44343 w55 h15 h51", optimal = 18, star3 = 20, star2 = 25 },
                13 => new LevelInfo() { environment = "B88", content = "g1616 h13 h64 11132 26645 36163 41614", optimal = 28, star3 = 30, star2 = 36 },
                _ => new LevelInfo() { environment = "B57", content = "g1315 w22 w24 11312 11413 11515 12531 13433 13535 21112 21214 22121 23125 23232 23334", optimal = 70, star3 = 80, star2 = 100 },
            };
        }
        else if (chapter == 2)
        {
            // Read as MainGameC reads them, w marks walls, g clears cells back to open ice, and i
            // places an ice block. Cells no token touches stay open.
            return level switch
            {
                0 => new LevelInfo() { environment = "Ccm", content = "w2a i66 i6e 19a5a 26d69 86a", optimal = 9, star3 = 9, star2 = 12 },
                1 => new LevelInfo() { environment = "Can", content = "w4c i7a i57 i29 13b4b 26b6a 36858 43839", optimal = 13, star3 = 13, star2 = 16 },
                2 => new LevelInfo() { environment = "Cbn", content = "w286e g377d 1475a 15a6d 23739", optimal = 10, star3 = 10, star2 = 15 },
                3 => new LevelInfo() { environment = "Ccm", content = "w296d g387c 13c7c 25a5a 26969 3878b", optimal = 13, star3 = 13, star2 = 18 },
                4 => new LevelInfo() { environment = "Cdp", content = "w2b66 w226h i4c i6b i7a i88 i59 1975b 24a4a 36868 43d79", optimal = 14, star3 = 15, star2 = 18 },
                5 => new LevelInfo() { environment = "Cbo", content = "w4b w69 1477a 1598c 13a6d 1285b 2496b", optimal = 15, star3 = 16, star2 = 20 },
                6 => new LevelInfo() { environment = "Ccl", content = "w296d g387c 15959 16a6a 28788 33c3b", optimal = 15, star3 = 16, star2 = 20 },
                7 => new LevelInfo() { environment = "Cbn", content = "w1966 w4a w5c 1275a 28759 35849 37768", optimal = 17, star3 = 18, star2 = 23 },
                8 => new LevelInfo() { environment = "Ccn", content = "w29dd w996c 14949 25858 38778 43c4b 837 w6a w96 w2c w46 w28", optimal = 18, star3 = 18, star2 = 18 },
                9 => new LevelInfo() { environment = "Cbn", content = "w2866 w887c w29 w5c 15739 2795b 36868", optimal = 20, star3 = 21, star2 = 27 },
                10 => new LevelInfo() { environment = "Ccl", content = "w295e g386d 16a4b 17859 24b6a 25978 33737 48c8c", optimal = 16, star3 = 18, star2 = 24 },
                11 => new LevelInfo() { environment = "Cbn", content = "w1977 i29 i8b 16d68 25d5a 34d4c 43d39 57d7b", optimal = 18, star3 = 20, star2 = 25 },
                12 => new LevelInfo() { environment = "Ccn", content = "w1a77 i9b i9c 14c4b 25c58 37c7b 46c69 83c", optimal = 19, star3 = 21, star2 = 28 },
                13 => new LevelInfo() { environment = "Cbn", content = "w1a66 w117h w8a w5d 1474a 2575c 2676c 3777a", optimal = 32, star3 = 34, star2 = 40 },
                _ => new LevelInfo() { environment = "Cbn", content = "w46 w88 w6c w2a 14a48 15a58 26a4a 26949 3686a 3585a 44868 44969", optimal = 23, star3 = 25, star2 = 32 },
            };
        }
        else
        {
            // These environment strings have four characters, but only characters 1 and 2 set the
            // board size, and the content holds ball tokens only.
            return level switch
            {
                0 => new LevelInfo() { environment = "D66t", content = "14143 21133", optimal = 6, star3 = 6, star2 = 8 },
                1 => new LevelInfo() { environment = "D77t", content = "15131 25553 31133", optimal = 11, star3 = 11, star2 = 16 },
                2 => new LevelInfo() { environment = "D88t", content = "16162 26655 31121", optimal = 13, star3 = 13, star2 = 18 },
                3 => new LevelInfo() { environment = "D88t", content = "16153 21142 36643", optimal = 13, star3 = 13, star2 = 18 },
                4 => new LevelInfo() { environment = "D99t", content = "17173 27755 31131 45353", optimal = 13, star3 = 13, star2 = 18 },
                5 => new LevelInfo() { environment = "D99t", content = "12143 24153 36163", optimal = 14, star3 = 15, star2 = 20 },
                6 => new LevelInfo() { environment = "D99h", content = "14143 21133", optimal = 11, star3 = 11, star2 = 15 },
                7 => new LevelInfo() { environment = "D99h", content = "17755 24143 37454", optimal = 11, star3 = 12, star2 = 16 },
                8 => new LevelInfo() { environment = "D99h", content = "14745 27755 32323 45353", optimal = 14, star3 = 14, star2 = 14 },
                9 => new LevelInfo() { environment = "D7br", content = "11525 21113 35937", optimal = 9, star3 = 10, star2 = 15 },
                10 => new LevelInfo() { environment = "D7br", content = "11113 25957 33535", optimal = 12, star3 = 12, star2 = 16 },
                11 => new LevelInfo() { environment = "D8dr", content = "1165a 26b6a 31112 46622", optimal = 14, star3 = 16, star2 = 20 },
                12 => new LevelInfo() { environment = "D8dr", content = "16634 21624 35959", optimal = 14, star3 = 16, star2 = 20 },
                13 => new LevelInfo() { environment = "D8dr", content = "14747 26634 31624", optimal = 16, star3 = 18, star2 = 24 },
                _ => new LevelInfo() { environment = "D8dr", content = "14545 21627 32525 46667", optimal = 16, star3 = 18, star2 = 24 },
            };
        }
    }
}
