/*
 * Serializable data row that links a raid boss Id to a character, with its level and HP.
 */
using System;

[Serializable]
public class baseRaidBoss
{
    public int Id;
    public int CharacterId;
    public int Level;
    public int HP;
}
