/*
 * Base for every replayable action plus a JSON serializer that writes moves with type names and
 * limits which types a payload may name. The base Execute records BonusTime from GetExtraTime, so
 * each subclass calls it before its own work.
 */
using System;
using System.Linq;

using Card = GameCard;

public class GameMoveJsonSerializer
{
    /// <summary>
    /// TypeNameHandling.All stores a $type on every object, so an abstract GameMove can come back
    /// as its concrete subclass; Simple leaves version details out of those names.
    /// </summary>
    Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings
    {
        TypeNameHandling = Newtonsoft.Json.TypeNameHandling.All,
        TypeNameAssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple,
        Binder = new GameMoveTypeBinder()
    };

    public string Serialize(GameMove m)
    {
        return Newtonsoft.Json.JsonConvert.SerializeObject(m, Newtonsoft.Json.Formatting.None, settings);
    }

    public GameMove Deserialize(string v)
    {
        var m = Newtonsoft.Json.JsonConvert.DeserializeObject<GameMove>(v, settings);
        // A payload such as the literal null gives no object, and this becomes an exception
        // instead of a null move.
        if (m == null)
            throw new Exception("Unable to deserialize GameMove " + v);
        return m;
    }

    // only lets the game's own types and plain collections of them be created from "$type"
    class GameMoveTypeBinder : Newtonsoft.Json.Serialization.DefaultSerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            var type = base.BindToType(assemblyName, typeName);
            if (!IsAllowed(type))
                throw new Newtonsoft.Json.JsonSerializationException("Type not allowed: " + typeName);
            return type;
        }

        static bool IsAllowed(Type type)
        {
            // Arrays are judged by element type and generics by their defining assembly and each
            // argument, so List<int> passes while a generic from another assembly fails.
            if (type.IsArray)
                return IsAllowed(type.GetElementType());
            if (type.IsGenericType)
                return (type.Assembly == typeof(object).Assembly || type.Assembly == typeof(GameMove).Assembly)
                    && type.GetGenericArguments().All(IsAllowed);
            return type.IsPrimitive || type.IsEnum || type == typeof(string)
                || (type.IsValueType && type.Assembly == typeof(object).Assembly)
                || type.Assembly == typeof(GameMove).Assembly;
        }
    }
}
/// <summary>
/// A user/AI decision made during the game
/// </summary>
public abstract class GameMove
{
    /// <summary>
    /// Not written to JSON; recomputed on each Execute.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public int BonusTime { get; private set; }

    protected GameMove()
    {
    }

    public virtual void Execute(IGameState state)
    {
        BonusTime = GetExtraTime(state);
    }

    //returns a description of what the move intends to do, without
    //modifying the game state
    public abstract string GetDescription(IGameState state);

    protected virtual int GetExtraTime(IGameState state)
    {
        return 1;
    }
}
