/*
 * Maps keys to constructors so a caller can build a product of the general type from a key alone.
 * Register<T> stores a delegate bound to Creator<T> for one concrete type, and Create looks that
 * delegate up by key and invokes it to get a new instance. The dictionary is the only state, and a
 * key must be registered before Create is called with it.
 */
using System.Collections.Generic;

public class LbFactory<KeyType, GeneralProduct>
{
    protected delegate GeneralProduct CreateFunctor();
    /// <summary>
    /// Each value is a Creator&lt;T&gt; closed over one concrete type, so one key always produces
    /// the same concrete type.
    /// </summary>
    protected Dictionary<KeyType, CreateFunctor> m_mapProducts = new Dictionary<KeyType, CreateFunctor>();

    public int GetRegisteredItemCount()
    {
        if (null != m_mapProducts)
        {
            return m_mapProducts.Count;
        }

        return 0;
    }


    /// <summary>
    /// Linear scan that returns the first key whose GetHashCode matches. Different keys can share a
    /// hash, so the result then depends on dictionary enumeration order; default(KeyType) comes
    /// back when nothing matches.
    /// </summary>
    public KeyType FindKeyByHashCode(int hashCode)
    {
        if (null != m_mapProducts)
        {
            foreach (KeyValuePair<KeyType, CreateFunctor> pair in m_mapProducts)
            {
                KeyType key = pair.Key;
                int keyHashCode = key.GetHashCode();
                if (keyHashCode == hashCode)
                {
                    return (pair.Key);
                }
            }
        }

        return (default(KeyType));
    }

    public bool ContainsKey(KeyType key)
    {
        return m_mapProducts.ContainsKey(key);
    }

    public void Register<SpecificProduct>(KeyType key) where SpecificProduct : GeneralProduct, new()
    {
        if (null != m_mapProducts)
        {
            CreateFunctor creator = new CreateFunctor(Creator<SpecificProduct>);
            // Dictionary.Add throws ArgumentException when the key is already registered, so each
            // key can be registered once.
            m_mapProducts.Add(key, creator);
        }
    }

    public GeneralProduct Create(KeyType key)
    {
        // The indexer throws KeyNotFoundException for a key that was never registered rather than
        // returning a null creator.
        CreateFunctor creator = m_mapProducts[key];
        return creator();
    }

    private GeneralProduct Creator<SpecificProduct>() where SpecificProduct : GeneralProduct, new()
    {
        SpecificProduct temp = default(SpecificProduct);
        if (null != temp)
        {
            temp = default(SpecificProduct);
            return temp;
        }

        return new SpecificProduct();
    }
}
