/*
 * Serializable save state. It holds a list of named variables stored as text, plus fields for
 * puzzle progress, watched tapes, picked-up books and touched props. Variables are written with
 * ToString and read back with Convert.ChangeType. Looking up a missing name adds it with its
 * default, so later reads return that same value. Recording a book or prop stores it once, then
 * asks DorvodorSteamworks to unlock a Steam achievement once the count reaches its fixed total.
 */
using System;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

[Serializable]
public class SaveDataVariable
{
    public string name;
    public string value;

    public SaveDataVariable(string name, object value)
    {
        this.name = name;
        SetValue(value);
    }

    public void SetValue(object value)
    {
        // true is stored as "True", which the bool conversion reads back. A null value throws
        // here.
        this.value = value.ToString();
    }

    public T GetValue<T>()
    {
        if (value == null)
            return default(T);
        
        // For example, "42" read as int gives 42 and "True" read as bool gives true. Text that
        // cannot be converted throws.
        return (T)Convert.ChangeType(value, typeof(T));
    }
}

[Serializable]
public class SaveData
{
    public List<SaveDataVariable> variables = new List<SaveDataVariable>();
    
    
    public string CurrentPuzzle = "";
    public bool CurrentPuzzleSolved = false;
    public int CurrentPuzzleSolvedTapeIndex = 0;

    public int PreviousPuzzleSolvedTapeIndex = 0;
    
    public bool GameStarted = false;
    
    /// <summary>
    /// Reachable only through AddSolvedPuzzle, PuzzleIsSolved and ClearSolvedPuzzles.
    /// </summary>
    private List<string> SolvedPuzzles = new List<string>();

    public List<string> WatchedTapes = new List<string>();
    
    public List<string> booksPickedUp = new List<string>();
    
    private const int allBooksCount = 22;
    
    public List<string> propsInteracted = new List<string>();
    
    private const int allPropsCount = 29;

    public string[] WatchedVideos;

    /// <summary>
    /// Mark a videocassette as watched
    /// </summary>
    /// <param name="id"></param>
    public void AddWatchedTape(string id)
    {
        if(!WatchedTapes.Contains(id))
            WatchedTapes.Add(id);
    }

    /// <summary>
    /// Mark a book component as acquired
    /// </summary>
    /// <param name="book"></param>
    public void PickUpBook(string book)
    {
        if(!booksPickedUp.Contains(book))
            booksPickedUp.Add(book);
        
        // Because the test is >=, every call after the total is reached requests the achievement
        // again.
        if(booksPickedUp.Count >= allBooksCount && DorvodorSteamworks.Instance != null)
            DorvodorSteamworks.Instance.UnlockAchievement("BOOKS_ACHIEVEMENT_1_19");
    }
    
    /// <summary>
    /// Mark an interactable prop as touched
    /// </summary>
    /// <param name="prop"></param>
    public void InteractWithProp(string prop)
    {
        if(!propsInteracted.Contains(prop))
            propsInteracted.Add(prop);
        
        
        
        if(propsInteracted.Count >= allPropsCount && DorvodorSteamworks.Instance != null)
            DorvodorSteamworks.Instance.UnlockAchievement("INTERACT_ACHIEVEMENT_1_18");
    }

    public void AddSolvedPuzzle(string name)
    {
        if(!SolvedPuzzles.Contains(name))
            SolvedPuzzles.Add(name);
    }

    public bool PuzzleIsSolved(string name)
    {
        return SolvedPuzzles.Contains(name);
    }

    public void ClearSolvedPuzzles()
    {
        SolvedPuzzles.Clear();
    }
    
    public void SetVariable(SaveDataVariable variable, object value)
    {
        SetVariable(variable.name, value);
    }

    public void SetVariable(string name, object value)
    {
        // A missing name is first added with value "False" and then overwritten with the new
        // value.
        GetVariable(name).SetValue(value);

        Debug.Log("Set variable " + name + " : " + value);
    }

    public SaveDataVariable GetVariable(string name, bool addVariable=true, object defaultValue=null)
    {
        for (int i = 0; i < variables.Count; i++)
        {
            if (variables[i].name == name)
                return variables[i];
        }

        // Without a default the new variable holds "False". When addVariable is false it is
        // returned but never stored.
        SaveDataVariable newVariable = new SaveDataVariable(name, defaultValue == null ? false : defaultValue);
        
        if(addVariable)
            variables.Add(newVariable);

        return newVariable;
    }

    public T GetVariableValue<T>(string name, bool addVariable=true, object defaultValue=null)
    {
        // For example, GetInt("score") on a new save stores "score" with "0" and returns 0.
        return GetVariable(name, addVariable, defaultValue).GetValue<T>();
    }
    
    public bool GetBool(SaveDataVariable variable)
    {
        // The variable's own text is used only as the default for the case where the name is not
        // stored yet.
        return GetBool(variable.name, bool.Parse(variable.value));
    }

    public bool GetBool(string name, bool defaultValue=false)
    {
        // defaultValue is boxed and therefore never null, so a default of false is stored as
        // "False".
        return GetVariableValue<bool>(name, true, defaultValue);
    }
    
    public int GetInt(SaveDataVariable variable)
    {
        return GetInt(variable.name, int.Parse(variable.value));
    }

    public int GetInt(string name, int defaultValue=0)
    {
        return GetVariableValue<int>(name, true, defaultValue);
    }
    
    public string GetString(SaveDataVariable variable)
    {
        return GetString(variable.name, variable.value);
    }

    public string GetString(string name, string defaultValue="")
    {
        // An empty-string default is not null either, so a missing name is stored with "".
        return GetVariableValue<string>(name, true, defaultValue);
    }
}
