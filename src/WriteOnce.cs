using System;

//! \brief Container that stores a read-and-write variable that can only be written once.
//! Meant for arguments that can't be read-only, e.g. deserialization.
[Serializable]
public sealed class WriteOnce<T> {

    public WriteOnce() {
    }

    /// <summary>
    /// Empty until a value has been written.
    /// </summary>
    public override string ToString() {
        return hasValue ? Convert.ToString(value) : string.Empty;
    }

    public T Value {
        get {
            return value;
        }

        set {
            // Later writes are ignored without an exception, so the first assignment wins, even
            // one that assigns default(T).
            if (!hasValue) {
                this.value = value;
                hasValue = true;
            }
        }
    }

    public T ValueOrDefault {
        get {
            return value;
        }
    }

    public static implicit operator T(WriteOnce<T> value) {
        return value.Value;
    }

    T value;
    bool hasValue;
}
