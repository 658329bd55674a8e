/*
 * A mutable test record for a vehicle, serialized with MessagePack as a positional array and also
 * marked for binary serialization. It holds an identity, name, email, age, thirty float values and
 * a state string. Each setter returns early when the new value equals the stored one. Otherwise it
 * stores the value and raises PropertyChanged with a shared PropertyChangedEventArgs from
 * Propriedades, so bound views refresh only on real changes.
 */
using System;
using System.ComponentModel;
using MessagePack;
using Solribex;
using APPBenchmark;
using DisplayAttribute = System.ComponentModel.DataAnnotations.DisplayAttribute;

namespace Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste.Dados;

/// <summary>
/// Display metadata places this type in a group and order for UI generation and does not affect
/// serialization.
/// </summary>
[Display(Name = "Veiculo", Order = 8, GroupName = "Módulo Capacidade")]
[MessagePackObject]
[Serializable]
public class VeiculoTesteMsg : INotifyPropertyChanged
{
    /// <summary>
    /// Backing fields are written only through the setters below, so every change after
    /// construction raises PropertyChanged.
    /// </summary>
    private IdentidadeVeiculoTeste _identidade;
    private string _nome = string.Empty;
    private string _email = string.Empty;
    private int _idade;
    private float _dado1, _dado2, _dado3, _dado4, _dado5;
    private float _dado6, _dado7, _dado8, _dado9, _dado10;
    private float _dado11, _dado12, _dado13, _dado14, _dado15;
    private float _dado16, _dado17, _dado18, _dado19, _dado20;
    private float _dado21, _dado22, _dado23, _dado24, _dado25;
    private float _dado26, _dado27, _dado28, _dado29, _dado30;
    private string _estado = string.Empty;

    /// <summary>
    /// A new instance starts with a fresh identity object rather than null, empty strings and zero
    /// numbers, and raises no change events.
    /// </summary>
    public VeiculoTesteMsg()
    {
        _identidade = new IdentidadeVeiculoTeste();
        _nome = string.Empty;
    }

    /// <summary>
    /// Subscribers are excluded from binary serialization, so a deserialized copy starts with no
    /// handlers.
    /// </summary>
    [field: NonSerialized]
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// The Key numbers are array positions in the MessagePack payload, from 0 to 34. Renumbering or
    /// reusing one makes earlier payloads load into the wrong properties.
    /// </summary>
    [Key(0)]
    [Display(Name = "IdentidadeVeiculo", Order = 1, GroupName = "Dados")]
    public IdentidadeVeiculoTeste Identidade { get => _identidade; set { if (_identidade == value) return; _identidade = value; OnPropertyChanged(Propriedades.Identidade); } }

    /// <summary>
    /// Strings are compared ordinally, so "Ana" and "ana" count as a change. Setters do not reject
    /// null, so a field that starts empty can become null.
    /// </summary>
    [Key(1)]
    public string Nome { get => _nome; set { if (string.Equals(_nome, value, StringComparison.Ordinal)) return; _nome = value; OnPropertyChanged(Propriedades.Nome); } }

    [Key(2)]
    public string Email { get => _email; set { if (string.Equals(_email, value, StringComparison.Ordinal)) return; _email = value; OnPropertyChanged(Propriedades.Email); } }

    [Key(3)]
    public int Idade { get => _idade; set { if (_idade == value) return; _idade = value; OnPropertyChanged(Propriedades.Idade); } }

    /// <summary>
    /// Float == decides the early return. Setting -0f over 0f is treated as no change and keeps 0f.
    /// Setting NaN over NaN always stores it and raises the event, because NaN never equals itself.
    /// </summary>
    [Key(4)]
    public float Dado1 { get => _dado1; set { if (_dado1 == value) return; _dado1 = value; OnPropertyChanged(Propriedades.Dado1); } }
    [Key(5)]
    public float Dado2 { get => _dado2; set { if (_dado2 == value) return; _dado2 = value; OnPropertyChanged(Propriedades.Dado2); } }
    [Key(6)]
    public float Dado3 { get => _dado3; set { if (_dado3 == value) return; _dado3 = value; OnPropertyChanged(Propriedades.Dado3); } }
    [Key(7)]
    public float Dado4 { get => _dado4; set { if (_dado4 == value) return; _dado4 = value; OnPropertyChanged(Propriedades.Dado4); } }
    [Key(8)]
    public float Dado5 { get => _dado5; set { if (_dado5 == value) return; _dado5 = value; OnPropertyChanged(Propriedades.Dado5); } }
    [Key(9)]
    public float Dado6 { get => _dado6; set { if (_dado6 == value) return; _dado6 = value; OnPropertyChanged(Propriedades.Dado6); } }
    [Key(10)]
    public float Dado7 { get => _dado7; set { if (_dado7 == value) return; _dado7 = value; OnPropertyChanged(Propriedades.Dado7); } }
    [Key(11)]
    public float Dado8 { get => _dado8; set { if (_dado8 == value) return; _dado8 = value; OnPropertyChanged(Propriedades.Dado8); } }
    [Key(12)]
    public float Dado9 { get => _dado9; set { if (_dado9 == value) return; _dado9 = value; OnPropertyChanged(Propriedades.Dado9); } }
    [Key(13)]
    public float Dado10 { get => _dado10; set { if (_dado10 == value) return; _dado10 = value; OnPropertyChanged(Propriedades.Dado10); } }
    [Key(14)]
    public float Dado11 { get => _dado11; set { if (_dado11 == value) return; _dado11 = value; OnPropertyChanged(Propriedades.Dado11); } }
    [Key(15)]
    public float Dado12 { get => _dado12; set { if (_dado12 == value) return; _dado12 = value; OnPropertyChanged(Propriedades.Dado12); } }
    [Key(16)]
    public float Dado13 { get => _dado13; set { if (_dado13 == value) return; _dado13 = value; OnPropertyChanged(Propriedades.Dado13); } }
    [Key(17)]
    public float Dado14 { get => _dado14; set { if (_dado14 == value) return; _dado14 = value; OnPropertyChanged(Propriedades.Dado14); } }
    [Key(18)]
    public float Dado15 { get => _dado15; set { if (_dado15 == value) return; _dado15 = value; OnPropertyChanged(Propriedades.Dado15); } }
    [Key(19)]
    public float Dado16 { get => _dado16; set { if (_dado16 == value) return; _dado16 = value; OnPropertyChanged(Propriedades.Dado16); } }
    [Key(20)]
    public float Dado17 { get => _dado17; set { if (_dado17 == value) return; _dado17 = value; OnPropertyChanged(Propriedades.Dado17); } }
    [Key(21)]
    public float Dado18 { get => _dado18; set { if (_dado18 == value) return; _dado18 = value; OnPropertyChanged(Propriedades.Dado18); } }
    [Key(22)]
    public float Dado19 { get => _dado19; set { if (_dado19 == value) return; _dado19 = value; OnPropertyChanged(Propriedades.Dado19); } }
    [Key(23)]
    public float Dado20 { get => _dado20; set { if (_dado20 == value) return; _dado20 = value; OnPropertyChanged(Propriedades.Dado20); } }
    [Key(24)]
    public float Dado21 { get => _dado21; set { if (_dado21 == value) return; _dado21 = value; OnPropertyChanged(Propriedades.Dado21); } }
    [Key(25)]
    public float Dado22 { get => _dado22; set { if (_dado22 == value) return; _dado22 = value; OnPropertyChanged(Propriedades.Dado22); } }
    [Key(26)]
    public float Dado23 { get => _dado23; set { if (_dado23 == value) return; _dado23 = value; OnPropertyChanged(Propriedades.Dado23); } }
    [Key(27)]
    public float Dado24 { get => _dado24; set { if (_dado24 == value) return; _dado24 = value; OnPropertyChanged(Propriedades.Dado24); } }
    [Key(28)]
    public float Dado25 { get => _dado25; set { if (_dado25 == value) return; _dado25 = value; OnPropertyChanged(Propriedades.Dado25); } }
    [Key(29)]
    public float Dado26 { get => _dado26; set { if (_dado26 == value) return; _dado26 = value; OnPropertyChanged(Propriedades.Dado26); } }
    [Key(30)]
    public float Dado27 { get => _dado27; set { if (_dado27 == value) return; _dado27 = value; OnPropertyChanged(Propriedades.Dado27); } }
    [Key(31)]
    public float Dado28 { get => _dado28; set { if (_dado28 == value) return; _dado28 = value; OnPropertyChanged(Propriedades.Dado28); } }
    [Key(32)]
    public float Dado29 { get => _dado29; set { if (_dado29 == value) return; _dado29 = value; OnPropertyChanged(Propriedades.Dado29); } }
    [Key(33)]
    public float Dado30 { get => _dado30; set { if (_dado30 == value) return; _dado30 = value; OnPropertyChanged(Propriedades.Dado30); } }

    /// <summary>
    /// Estado is the last array position, 34, so a new property needs the next free key.
    /// </summary>
    [Key(34)]
    public string Estado { get => _estado; set { if (string.Equals(_estado, value, StringComparison.Ordinal)) return; _estado = value; OnPropertyChanged(Propriedades.Estado); } }

    /// <summary>
    /// The null-conditional call reads the delegate once, so a handler removed between the check
    /// and the call cannot cause a null reference. With no subscribers, nothing happens.
    /// </summary>
    protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
    {
        PropertyChanged?.Invoke(this, eventArgs);
    }
}
