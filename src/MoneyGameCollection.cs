/*
 * Keeps money games keyed by an integer and raises OnAdded and OnRemoved so a view can create or
 * destroy list items. Add stamps each game with its owning collection before notifying. The
 * refresh and set methods push new values into existing games, which report changes through their
 * own events. OrderByCost assigns display indices by cost.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using ru.galnenex.narde;

public class MoneyGameCollection
{
    /// <summary>
    /// Keys are the indices given to Add. AddRange uses array positions from 0 onward.
    /// </summary>
    public Dictionary<int, IMoneyGame> games = new Dictionary<int, IMoneyGame>();

    public event NardiController.DChanged OnAdded;
    public event NardiController.DChanged OnRemoved;

    /// <summary>
    /// The empty handlers keep each event non-null, so OnAdded and OnRemoved can be invoked without
    /// a null check before any view subscribes.
    /// </summary>
    public MoneyGameCollection()
    {
        this.OnAdded += (args) =>
        {
        };

        this.OnRemoved += (args) =>
        {
        };
    }

    public IMoneyGame this[int index]
    {
        get
        {
            return this.games[index];
        }
        protected set
        {
            this.games[index] = value;
        }
    }

    public void Add(int index, IMoneyGame g)
    {
        // AddOrReplace overwrites an existing key and OnAdded still fires. A game that is replaced
        // is not passed to OnRemoved.
        this.games.AddOrReplace(index, g);
        g.Collection = this;

        OnAdded(g);

    }

    /// <summary>
    /// Ranks games by ascending cost. OrderBy is stable, so equal costs keep dictionary enumeration
    /// order. For example, costs 500, 100 and 1000 get indices 1, 0 and 2.
    /// </summary>
    public void OrderByCost()
    {
        List<IMoneyGame> list =
            this.games.Values.OrderBy(g => g.Cost).ToList();

        for (int i = 0; i < list.Count; i++)
        {
            list[i].Index = i;
        }
    }

    public void AddRange(IMoneyGame[] gs)
    {
        for (int i = 0; i < gs.Length; i++)
        {
            Add(i, gs[i]);
        }
    }

    public int Count
    {
        get 
        {
            return this.games.Count;
        }
    }
    /// <summary>
    /// Updates only the first game found with the given cost, then stops.
    /// </summary>
    public void SetCountPlayers(int cost, int count)
    {
        foreach (var g in games)
        {
            if (g.Value.Cost == cost)
            {
                g.Value.CountPlayers = count;
                break;
            }
        }
    }
    public void SetMaxCountPlayers(int cost, string max)
    {
        foreach (var g in games)
        {
            if (g.Value.Cost == cost)
            {
                g.Value.CountOfMaxPlayers = max;
                break;
            }        
        }
    }

    /// <summary>
    /// Each overload requires an existing index key and throws KeyNotFoundException otherwise.
    /// </summary>
    public void RefreshMoneyGame(int index, int cost, int count)
    {
        this.games[index].CountPlayers = count;
        this.games[index].Cost = cost;
    }
    public void RefreshMoneyGame(int index, int cost, int level, int count, bool isTournament)
    {
        this.games[index].Cost = cost;
        this.games[index].Level = level;
        this.games[index].CountPlayers = count;
        this.games[index].IsTournament = isTournament;
    }
    public void RefreshMoneyGame(int index, int cost, int level, string max, bool isTournament)
    {
        this.games[index].Cost = cost;
        this.games[index].Level = level;
        this.games[index].CountOfMaxPlayers = max;
        this.games[index].IsTournament = isTournament;
    }
    public void RefreshMoneyGame(int index, int cost, int level, int prize, int size, string max, bool isTournament)
    {
        this.games[index].Cost = cost;
        this.games[index].Prize = prize;
        this.games[index].Level = level;
        this.games[index].CountOfMaxPlayers = max;
        this.games[index].IsTournament = isTournament;
        this.games[index].TournamentSize = size;
    }

    public void Clear()
    {
        this.games.Clear();
    }

    public bool Contains(IMoneyGame item)
    {
        return this.games.ContainsValue(item);
    }

    public void CopyTo(IMoneyGame[] array, int arrayIndex)
    {
        this.games.Values.CopyTo(array, arrayIndex);
    }

    /// <summary>
    /// Uses the game's Id as the dictionary key, then notifies with the item.
    /// </summary>
    public virtual void Remove(IMoneyGame item)
    {
        this.games.Remove(item.Id);
        OnRemoved(item);
    }

    /// <summary>
    /// Notifies for keys 0 through Count-1, then clears the whole dictionary.
    /// </summary>
    public virtual void RemoveAll()
    {
        for (int i = 0; i < this.games.Count; i++)
        {
            OnRemoved(this.games[i]);
        }

        this.Clear();
    }

    /// <summary>
    /// Breaking right after Remove also stops enumeration over the dictionary that was just
    /// modified.
    /// </summary>
    public virtual void RemoveById(int id)
    {
        foreach (var game in this.games)
        {
            if (game.Value.Id == id)
            {
                this.Remove(game.Value);

                break;
            }
        }
    }

    public virtual void RemoveAt(int index)
    {
        IMoneyGame r = this.games[index];
        this.games.Remove(index);

        OnRemoved(r);
    }

    public bool IsReadOnly
    {
        get { return false; }
    }

    /// <summary>
    /// Yields KeyValuePair entries, not bare games.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
        return this.games.GetEnumerator();
    }
}
